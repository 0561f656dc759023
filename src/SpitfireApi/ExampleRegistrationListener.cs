using System.Collections;
using UnityEngine;

namespace SpitfireApi
{
    /// <summary>
    /// Answers the registration prompt by auto-registering after a pause standing in for a terms
    /// screen.
    /// </summary>
    public class ExampleRegistrationListener : MonoBehaviour
    {
        private void Start()
        {
            ZalviZo.Singleton<Spitfire>.Instance.User.OnRegistrationRequired += () =>
            {
                StartCoroutine(SimulateShowingTermsOfService());
            };
        }

        private IEnumerator SimulateShowingTermsOfService()
        {
            // Three seconds stand for the time a player would spend reading the terms.
            yield return new WaitForSeconds(3f);
            ZalviZo.Singleton<Spitfire>.Instance.User.AutoRegister(true);
        }
    }
}
