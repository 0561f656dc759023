/*
 * Waits three seconds whenever Spitfire's user reports that registration is required, then calls
 * AutoRegister(true). The handler is added in Start and removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;

namespace SpitfireApi
{
    public class ExampleRegistrationListener : MonoBehaviour
    {
        private void Start()
        {
            ZalviZo.Singleton<Spitfire>.Instance.User.OnRegistrationRequired += HandleRegistrationRequired;
        }

        private void HandleRegistrationRequired()
        {
            // Each raised event starts its own coroutine, so two events within three seconds lead
            // to two AutoRegister calls.
            StartCoroutine(SimulateShowingTermsOfService());
        }

        private void OnDestroy()
        {
            // Spitfire may be destroyed first when the scene closes, and then calls no handler again.
            Spitfire spitfire = ZalviZo.Singleton<Spitfire>.Instance;
            if (spitfire != null)
            {
                spitfire.User.OnRegistrationRequired -= HandleRegistrationRequired;
            }
        }

        private IEnumerator SimulateShowingTermsOfService()
        {
            yield return new WaitForSeconds(3f);
            ZalviZo.Singleton<Spitfire>.Instance.User.AutoRegister(true);
        }
    }
}
