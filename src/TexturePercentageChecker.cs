/*
 * Measures the dirt left on the window by reading the mask render texture. Every 0.1 seconds
 * during WindowInProgress it copies the mask into a CPU texture and counts pixels whose red is
 * zero. When fewer than 0.1% remain, it sets WindowFinished and shows the completion effect. The
 * same copy answers the column queries the squeegee uses, mapping world x to pixel columns through
 * maskCam, which RoomManager replaces for each room.
 */
using System;
using UnityEngine;

public class TexturePercentageChecker : ZalviZo.Singleton<TexturePercentageChecker>
{
    public RenderTexture mask;
    private float avgBlack;
    public GameObject TextureClearer;
    public GameObject WindowCompleteEffect;
    private Texture2D tex;
    public Camera maskCam;
    private Color32[] colours;
    private float timer;

    private void Start()
    {
        // The array is sized for 256×256, but GetPixels32 replaces it with an array sized to the
        // texture on the first read.
        colours = new Color32[65536];
        GameManager.StateChanged += GameManager_StateChanged;
        // tex matches the mask's size, so mask must be assigned before Start runs.
        tex = new Texture2D(mask.width, mask.height, TextureFormat.ARGB32, false);
    }

    private void GameManager_StateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.WindowReset:
                TextureClearer.SetActive(true);
                WindowCompleteEffect.SetActive(false);
                break;
            case GameState.WindowInProgress:
                break;
            case GameState.WindowFinished:
                break;
        }
    }

    private void Update()
    {
        if (GameManager.GetCurrentState() != GameState.WindowInProgress)
        {
            return;
        }

        timer += Time.deltaTime;
        if (timer > 0.1f)
        {
            timer = 0f;
            // ReadPixels copies from the active render texture, so the mask is made active first.
            RenderTexture.active = mask;
            tex.ReadPixels(new Rect(0f, 0f, mask.width, mask.height), 0, 0);
            tex.Apply();
            colours = tex.GetPixels32();

            int totalPixels = tex.width * tex.height;
            int blackPixels = 0;
            foreach (Color32 colour in colours)
            {
                // Color32.r is a byte from 0 to 255, so this test holds only when r is exactly 0.
                if (colour.r < 0.5f)
                {
                    blackPixels++;
                }
            }

            // TextureClearer is switched off after the first read; RoomManager and WindowReset
            // switch it back on.
            TextureClearer.SetActive(false);
            // With a 256×256 mask (65536 pixels), 65 or fewer dark pixels give a ratio below 0.001
            // and finish the window.
            avgBlack = (float)blackPixels / totalPixels;
            if (avgBlack < 0.001f)
            {
                // Once the state leaves WindowInProgress, Update returns early, so the finish is
                // raised only once.
                GameManager.ChangeState(GameState.WindowFinished);
                WindowCompleteEffect.SetActive(true);
            }
        }
    }

    public float GetWindowTopPosition()
    {
        // The top edge of an orthographic view is the camera's y plus orthographicSize, which is
        // half the view height.
        return maskCam.transform.position.y + maskCam.orthographicSize;
    }

    public bool CheckRemainingColumn(Vector3 pos)
    {
        // World x becomes maskCam screen x, rounded and clamped to 0..width-1, and is used as the
        // texture column.
        Color[] column = tex.GetPixels(Mathf.Clamp(Mathf.RoundToInt(maskCam.WorldToScreenPoint(pos).x), 0, tex.width - 1), 0, 1, tex.height);
        float average = 0f;
        foreach (Color colour in column)
        {
            average += colour.r;
        }
        // The average over every pixel of the column.
        average /= column.Length;
        // These Color values run from 0 to 1, so an average above 0.99 means nearly every pixel in
        // the column has red close to 1.
        if (average > 0.99f)
        {
            return true;
        }
        return false;
    }

    public bool CheckColumn(Vector3 pos)
    {
        Color[] column = tex.GetPixels(Mathf.Clamp(Mathf.RoundToInt(maskCam.WorldToScreenPoint(pos).x), 0, tex.width - 1), 0, 1, tex.height);
        foreach (Color colour in column)
        {
            // A single pixel with red below 0.5 is enough to count the column as having dirt.
            if (colour.r < 0.5f)
            {
                return true;
            }
        }
        return false;
    }

    public float GetColumnPosition()
    {
        // Columns are scanned from left to right, using a looser red threshold of 0.7. The first
        // match is converted back to world x at screen y 0, and 0 is returned when no column
        // matches.
        for (int x = 0; x < tex.width; x++)
        {
            Color[] column = tex.GetPixels(x, 0, 1, tex.height);
            foreach (Color colour in column)
            {
                if (colour.r < 0.7f)
                {
                    Debug.Log("FOUND SPECIFIC COLUM");
                    return maskCam.ScreenToWorldPoint(new Vector3(x, 0f, 0f)).x;
                }
            }
        }
        Debug.Log("DIDN'T FIND NUFFINK M8");
        return 0f;
    }
}
