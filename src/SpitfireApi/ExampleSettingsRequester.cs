/*
 * Requests settings from Spitfire on each click of the attached Button and chains promise steps
 * onto the result. The steps are a handler on the settings, a conversion to a SessionUser, an
 * error handler and a final Done step. The handler bodies are empty.
 */
using System;
using DavinciConnector;
using UnityEngine;
using UnityEngine.UI;

namespace SpitfireApi
{
    [RequireComponent(typeof(Button))]
    public class ExampleSettingsRequester : MonoBehaviour
    {
        private Button _settingsRequestButton;

        private void Awake()
        {
            _settingsRequestButton = GetComponent<Button>();
        }

        private void Start()
        {
            _settingsRequestButton.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            // Catch receives a rejection from GetSettings or from either Then step. Done ends the
            // chain, and its callback runs only when a SessionUser arrives.
            ZalviZo.Singleton<Spitfire>.Instance.Common.GetSettings()
                .Then((Settings settings) => DoSomethingWithSettings(settings))
                .Then<SessionUser>((Settings settings) => TurnSettingsIntoUser(settings))
                .Catch((Exception error) => HandleError(error))
                .Done((SessionUser user) => DoneWithSettings());
        }

        private void DoSomethingWithSettings(Settings settings)
        {
        }

        private SessionUser TurnSettingsIntoUser(Settings settings)
        {
            // The settings are ignored; the result is always the current Spitfire Player.
            return ZalviZo.Singleton<Spitfire>.Instance.Player;
        }

        private void HandleError(Exception error)
        {
        }

        private void DoneWithSettings()
        {
        }
    }
}
