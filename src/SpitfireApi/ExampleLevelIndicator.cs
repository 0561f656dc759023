/*
 * Shows the level id from MyGameMethods in the attached Text. OnEnable paints the persisted game
 * data, which falls back to an empty response when nothing is stored. The handler added in Start
 * repaints on each new response until OnDestroy removes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SpitfireApi
{
    [RequireComponent(typeof(Text))]
    public class ExampleLevelIndicator : MonoBehaviour
    {
        private Text _levelText;

        private void Awake()
        {
            _levelText = GetComponent<Text>();
        }

        private void OnEnable()
        {
            // OnEnable runs before Start on the first enable, so stored data appears before live
            // updates are subscribed.
            UpdateLevelText(ZalviZo.Singleton<Spitfire>.Instance.Get<MyGameMethods>().GameData);
        }

        private void Start()
        {
            ZalviZo.Singleton<Spitfire>.Instance.Get<MyGameMethods>().OnMyGameDataReceived += UpdateLevelText;
        }

        private void OnDestroy()
        {
            // Spitfire may be destroyed first when the scene closes, and then calls no handler again.
            Spitfire spitfire = ZalviZo.Singleton<Spitfire>.Instance;
            if (spitfire != null)
            {
                spitfire.Get<MyGameMethods>().OnMyGameDataReceived -= UpdateLevelText;
            }
        }

        private void UpdateLevelText(MyGameDataResponse myGameData)
        {
            _levelText.text = myGameData.LevelId.ToString();
        }
    }
}
