/*
 * Watches Unity's log from Awake until OnDestroy. For each exception it counts it, then flattens
 * the message and stack trace into one line. Outside the editor it sends that line as a GuiError
 * event through the Spitfire singleton. Other log types are ignored.
 */
using UnityEngine;

namespace SpitfireApi
{
    public class DavinciExceptionHandler : MonoBehaviour
    {
        private int _exceptionCount;

        private void Awake()
        {
            Application.logMessageReceived += HandleException;
        }

        private void HandleException(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                _exceptionCount++;
                // Commas become periods and newlines become spaces, so the joined text is a single
                // line with no commas.
                condition = condition.Replace(',', '.');
                stackTrace = stackTrace.Replace(',', '.');
                condition = condition.Replace("\n", " ");
                stackTrace = stackTrace.Replace("\n", " ");
                if (!Application.isEditor)
                {
                    ZalviZo.Singleton<Spitfire>.Instance.DavinciEvents.LogEvent(DavinciEventType.GuiError, condition + stackTrace, string.Empty, string.Empty);
                }
            }
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= HandleException;
        }
    }
}
