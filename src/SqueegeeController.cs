/*
 * Drives the automatic squeegee. While wiping, it slides down at speed with its trail on and
 * checks about every 1.5 seconds whether its column is clean. At the bottom, or on a clean column,
 * it picks a column that still has dirt and glides there for about half a second before wiping
 * again. It is shown only from level 2 up, switched on WindowReset and on level up. Blade size and
 * speed are loaded from StatTracker and saved by the upgrade methods.
 */
using System;
using System.Collections;
using UnityEngine;

public class SqueegeeController : MonoBehaviour
{
    private Transform trans;
    public TrailRenderer tr;
    public SpriteRenderer blade;
    private Vector3 startPos;
    private float timer;
    private float speed = 0.3f;
    private float alarm = 0.5f;
    private bool wiping = true;
    private float bladeSize = 0.4f;

    private void Start()
    {
        tr.emitting = false;
        trans = transform;
        // The start x is random within ±2.19, and the start y is the top of the mask camera's view
        // as it stands when Start runs.
        startPos = new Vector3(UnityEngine.Random.Range(-2.19f, 2.19f), TexturePercentageChecker.Instance.GetWindowTopPosition(), 0f);
        trans.position = startPos;
        GameManager.StateChanged += GameManager_StateChanged;
        ProgressManager.levelUp += ProgressManager_LevelUp;
        bladeSize = StatTracker.GetStat<float>(trackedStat.squeegeeSize, 0.4f);
        speed = StatTracker.GetStat<float>(trackedStat.squeegeeSpeed, 0.3f);
        SetSqueegeeSize();
    }

    private void OnDestroy()
    {
        // The events are static, so they would otherwise keep calling a destroyed squeegee.
        GameManager.StateChanged -= GameManager_StateChanged;
        ProgressManager.levelUp -= ProgressManager_LevelUp;
    }

    private void ProgressManager_LevelUp(int level)
    {
        // The saved level is read instead of the level argument. Level 2 shows and repositions the
        // squeegee, level 1 hides and parks it, and any other level leaves it unchanged.
        if (StatTracker.GetStat<int>(trackedStat.currentLevel, 1) == 2)
        {
            gameObject.SetActive(true);
            ResetPosition();
        }
        else if (StatTracker.GetStat<int>(trackedStat.currentLevel, 1) == 1)
        {
            // Clearing wiping stops movement in Update; the squeegee is then hidden and parked far
            // away.
            wiping = false;
            gameObject.SetActive(false);
            trans.position = Vector3.one * 10000f;
        }
    }

    private void GameManager_StateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.WindowReset:
                // On reset any level above 1 shows and repositions the squeegee; level 1, or no
                // saved level, hides it.
                if (StatTracker.GetStat<int>(trackedStat.currentLevel, 1) > 1)
                {
                    gameObject.SetActive(true);
                    ResetPosition();
                }
                else
                {
                    wiping = false;
                    gameObject.SetActive(false);
                    trans.position = Vector3.one * 10000f;
                }
                break;
            case GameState.WindowInProgress:
                break;
            case GameState.WindowFinished:
                break;
        }
    }

    private void Update()
    {
        if (!wiping)
        {
            return;
        }

        // With speed 0.3 the squeegee drops 0.3 units per second.
        trans.position -= Vector3.up * Time.deltaTime * speed;
        tr.emitting = true;
        timer += Time.deltaTime;

        // The second test implies the first, so with alarm 0.5 the check runs once timer passes
        // 1.5 seconds.
        if (timer > alarm && timer > alarm + 1f)
        {
            CheckForRemainingDirt();
            timer = 0f;
        }

        // Dropping more than 4.46 below the start counts as reaching the bottom. The timer is
        // reset either way, but the squeegee is repositioned only while active.
        if (trans.position.y < startPos.y - 4.46f)
        {
            timer = 0f;
            if (gameObject.activeSelf)
            {
                ResetPosition();
            }
        }
    }

    private void CheckForRemainingDirt()
    {
        // CheckRemainingColumn is true when the column under the squeegee averages red above 0.99,
        // so this column is done and a new one is chosen.
        if (TexturePercentageChecker.Instance.CheckRemainingColumn(trans.position))
        {
            timer = 0f;
            ResetPosition();
        }
    }

    private void ResetPosition()
    {
        tr.emitting = false;
        // Clearing wiping stops Update from moving the squeegee while GotoNewPosition glides it.
        wiping = false;
        // The new column starts 0.1 above the original start height.
        Vector3 newPos = new Vector3(UnityEngine.Random.Range(-2.19f, 2.19f), startPos.y + 0.1f, 0f);
        int attempts = 0;
        // Random columns are tried until CheckColumn finds a dark pixel. After 31 random misses
        // the squeegee takes the first column GetColumnPosition finds, which is x = 0 when no
        // column qualifies.
        while (!TexturePercentageChecker.Instance.CheckColumn(newPos))
        {
            newPos = new Vector3(UnityEngine.Random.Range(-2.19f, 2.19f), startPos.y + 0.1f, 0f);
            attempts++;
            if (attempts > 30)
            {
                newPos = new Vector3(TexturePercentageChecker.Instance.GetColumnPosition(), startPos.y + 0.1f, 0f);
                break;
            }
        }
        StartCoroutine(GotoNewPosition(newPos));
    }

    public float IncreaseSqueegeeSize()
    {
        // Each upgrade adds 0.05, so 0.4 becomes 0.45.
        bladeSize += 0.05f;
        SetSqueegeeSize();
        return bladeSize;
    }

    private void SetSqueegeeSize()
    {
        // The blade's width follows bladeSize, while its height stays fixed at 0.45.
        blade.size = new Vector2(bladeSize, 0.45f);
        AnimationCurve widthCurve = new AnimationCurve();
        widthCurve.AddKey(0f, bladeSize);
        tr.widthCurve = widthCurve;
        StatTracker.trackStat(trackedStat.squeegeeSize, bladeSize);
    }

    public float IncreaseSqueegeeSpeed()
    {
        // Each upgrade adds 0.1, so 0.3 becomes 0.4; the new speed is saved and takes effect in
        // the next Update.
        speed += 0.1f;
        StatTracker.trackStat(trackedStat.squeegeeSpeed, speed);
        return speed;
    }

    private IEnumerator GotoNewPosition(Vector3 newPos)
    {
        float t = 0f;
        Vector3 currentPos = trans.position;
        while (t < 1f)
        {
            // t grows by 2 per second, so the glide takes about half a second.
            t += Time.deltaTime * 2f;
            trans.position = Vector3.Lerp(currentPos, newPos, t);
            yield return null;
        }
        trans.position = newPos;
        // The trail is cleared so no line is drawn across the jump; setting wiping lets Update
        // resume the descent.
        tr.Clear();
        wiping = true;
        yield return null;
    }
}
