/*
 * Runs a queue of network jobs, one step per frame through Update, and runs at most one job at a
 * time. Typed requests get device and app fields, are converted to RawRequest form and optionally
 * persisted. They are then either parked until login or wrapped in a QueueJob that signs, encrypts
 * and posts them, and on completion decodes the reply, retries with exponential backoff or reports
 * an error. Successful replies go to the caller's receiver first and then to listeners for the
 * request type. A successful login, facebook login or register reply drains the parked requests,
 * and the backoff in queueWait is shared by the retry paths and Update, which idles until it
 * counts down.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DavinciConnector
{
    public class QueueExecutor
    {

        #region Private nested classes

        /// <summary>
        /// Pairs the encrypted request with its HTTP response, so the end step can decrypt the
        /// reply with that request's key and salt.
        /// </summary>
        private class ExecuteResponse
        {
            public HttpResponse Response { get; set; }
            public SerializedRequest Request { get; set; }
        }
        /// <summary>
        /// A login-requiring request that arrived while logged out, kept with the internal receiver
        /// built for it so its reply is still routed once it runs.
        /// </summary>
        private class WaitingForLoginRequest
        {
            public System.Delegate _receiveDelegate;
            public RawRequest _rawRequest;
        }
        /// <summary>
        /// Shape stored under PersistedRequestKey; the constructor makes a fresh default hold an
        /// empty list, never null.
        /// </summary>
        private class PersistedRequests
        {
            public PersistedRequests()
            {
                Requests = new List<RawRequest>();
            }
            public List<RawRequest> Requests { get; set; }
        }

        #endregion

        #region Private fields
        /// <summary>
        /// Pending jobs; Update takes them from the front, and retries and first-priority requests
        /// are added there too, everything else at the back.
        /// </summary>
        private LinkedList<QueueJob> jobQueue = new LinkedList<QueueJob>();
        /// <summary>
        /// Parked requests, drained in order by the login listener set up in the constructors.
        /// </summary>
        private LinkedList<WaitingForLoginRequest> waitingForLoginQueue = new LinkedList<WaitingForLoginRequest>();
        /// <summary>
        /// Listeners per request type, called only for successful replies and only after the
        /// request's own receiver.
        /// </summary>
        private Dictionary<Type, List<ResponseListener>> listeners = new Dictionary<Type, List<ResponseListener>>();
        private const string PersistedRequestKey = "persisted_requests";
        #endregion

        #region Public fields

        /// <summary>
        /// Copied into each request's premium field when it is queued, so a change only affects
        /// later requests.
        /// </summary>
        public bool Premium;
        #endregion

        #region Private fields

        /// <summary>
        /// Key passed to Davinci.SerializeRequest to encrypt every request body.
        /// </summary>
        private byte[] sharedKey;
        /// <summary>
        /// Job started by Update and not yet finished; null lets the next queued job start.
        /// </summary>
        private QueueJob currentJob;
        /// <summary>
        /// Seconds left before Update may touch the queue again; set by QueueWait and counted down
        /// by frame delta time.
        /// </summary>
        private double queueWait;
        /// <summary>
        /// Backoff exponent; grows with each QueueWait call and returns to 0 in QueueWaitReset.
        /// </summary>
        private int queueWaitMultiplier;
        #endregion

        #region Properties

        public string ApiUrl { get; private set; }
        /// <summary>
        /// UserId and Session are read when a job starts rather than when it is queued, and
        /// together they decide IsLoggedOut.
        /// </summary>
        public long UserId { get; set; }
        public string Session { get; set; }
        public string Platform { get; set; }
        public string OSVersion { get; set; }
        public string DeviceModel { get; set; }
        public string Version { get; set; }
        public string Locale { get; set; }
        public int ApplicationID { get; private set; }
        public string ApplicationKey { get; private set; }
        public HttpExecutor Executor { get; private set; }
        public string UserAgent { get; set; }
        public IPersistence Persistence { get; private set; }
        /// <summary>
        /// While true, Update returns at once and the queue freezes; the executor also sets it
        /// itself on a force upgrade reply.
        /// </summary>
        public bool Stop { get; set; }
        public ApplicationActivityStatus ApplicationActivityStatus { get { return applicationActivityStatus; } }
        private ApplicationActivityStatus applicationActivityStatus;
        /// <summary>
        /// Set to true by the login listener after a successful login-type reply; gates the
        /// presence update in UpdateApplicationActivity.
        /// </summary>
        public bool LoggedIn {get; private set;}

        #endregion

        #region Constructor

        /// <summary>
        /// Identifies the app by numeric id, which also drives the path rewrite in GetURL.
        /// </summary>
        public QueueExecutor(string apiUrl, int applicationId, IPersistence persistence, HttpExecutor executor, byte[] sharedKey)
        {
            this.ApiUrl = apiUrl;
            this.ApplicationID = applicationId;
            this.Persistence = persistence;
            this.Executor = executor;
            this.sharedKey = sharedKey;

            SetupOnLoginQueueProcessor();
        }

        /// <summary>
        /// Identifies the app by key; ApplicationID keeps its default 0, so GetURL leaves paths
        /// unchanged.
        /// </summary>
        public QueueExecutor(string apiUrl, string applicationKey, IPersistence persistence, HttpExecutor executor, byte[] sharedKey)
        {
            this.ApiUrl = apiUrl;
            this.ApplicationKey = applicationKey;
            this.Persistence = persistence;
            this.Executor = executor;
            this.sharedKey = sharedKey;

            SetupOnLoginQueueProcessor();
        }

        /// <summary>
        /// Registers one listener for the three login-type requests. Parked requests are re-queued
        /// at the back through the raw overload, which skips the logged-out check, and each stored
        /// receiver is called by DynamicInvoke with the body and error.
        /// </summary>
        private void SetupOnLoginQueueProcessor()
        {
            ListenToRequests(delegate(Type type, Response response) {

                LoggedIn = true;
                if (waitingForLoginQueue.Count > 0)
                {
                    while (waitingForLoginQueue.Count > 0)
                    {
                        WaitingForLoginRequest pendingRequest = waitingForLoginQueue.First.Value;
                        waitingForLoginQueue.RemoveFirst();
                        // pendingRequest is declared inside the loop body, so each job's callback
                        // captures its own request.
                        QueueRequest(pendingRequest._rawRequest, delegate(string body, Error error) {
                            if (pendingRequest._receiveDelegate != null)
                            {
                                pendingRequest._receiveDelegate.DynamicInvoke(body, error);
                            }
                        }, false
                        );
                    }
                }
            }, typeof(RequestLogin), typeof(RequestFacebookLogin), typeof(RequestRegister)
            );
        }

        #endregion

        #region Public events

        public event FuncVoid ForceUpgradeReceivedEvent;

        #endregion

        #region Public functions

        /// <summary>
        /// The stored status is attached to every request queued afterwards; once LoggedIn is set,
        /// sendRequestChange also queues a presence update at the back.
        /// </summary>
        public void UpdateApplicationActivity(ApplicationActivityStatus newApplicationActivityStatus, bool sendRequestChange)
        {
            applicationActivityStatus = newApplicationActivityStatus;
            if (LoggedIn && sendRequestChange)
            {
                QueueRequest(new RequestUpdateOnlinePresence());
            }
        }

        /// <summary>
        /// Does one step per call: wait out the backoff, start the front job when none runs and the
        /// device has network, or finish the current job once it reports done. A job that finishes
        /// in one frame lets the next start no earlier than the following frame.
        /// </summary>
        public void Update()
        {
            if(Stop)
            {
                return;
            }

            if (queueWait > 0)
            {
                queueWait -= UnityEngine.Time.deltaTime;
                return;
            }
            else
            {
                queueWait = 0;
            }

            // Jobs stay queued while Unity reports no internet reachability; a job whose start
            // throws is logged and dropped, not re-queued.
            if (currentJob == null && jobQueue.Count > 0 && UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
            {
                currentJob = jobQueue.First.Value;
                jobQueue.RemoveFirst();
                try
                {
                    currentJob.InvokeStartMethod();
                }
                catch (System.Exception exception)
                {
                    UnityEngine.Debug.LogException(exception);
                    currentJob = null;
                }
            }
            else if (currentJob != null && currentJob.Done)
            {
                try
                {
                    currentJob.InvokeEndMethod();
                }
                catch (System.Exception exception)
                {
                    UnityEngine.Debug.LogException(exception);
                }
                // Cleared even when the end step throws, so one failing job cannot block the
                // queue.
                currentJob = null;
            }
        }

        /// <summary>
        /// Adds the listener to the list of each given type; registering the same listener twice
        /// for one type makes it run twice.
        /// </summary>
        public void ListenToRequests(ResponseListener listener, params Type[] requestTypes)
        {
            foreach (Type type in requestTypes)
            {
                List<ResponseListener> responseListeners;
                if (!listeners.ContainsKey(type))
                {
                    responseListeners = new List<ResponseListener>();
                    listeners.Add(type, responseListeners);
                }
                else
                {
                    responseListeners = this.listeners[type];
                }
                responseListeners.Add(listener);
            }
        }

        /// <summary>
        /// Queues at the back with no receiver; on success the reply still reaches type listeners.
        /// </summary>
        public void QueueRequest<T>(Request<T> request) where T : Response
        {
            QueueRequest<T>(request, null);
        }

        public void QueueRequest<T>(Request<T> request, RequestReceiver<T> receiver) where T : Response
        {
            // With two bools this call binds to the private overload: not first in the queue,
            // unlimited retries.
            QueueRequest<T>(request, receiver, false, false);
        }

        public void QueueRequestFirst<T>(Request<T> request, RequestReceiver<T> receiver) where T : Response
        {
            // Puts the request at the front of the job queue, or at the front of the login wait
            // queue when it is parked, with unlimited retries.
            QueueRequest<T>(request, receiver, true, false);
        }

        /// <summary>
        /// Queues at the back; with limitedRetries set, a failed connection is retried up to
        /// retryLimit more times before the receiver gets a ConnectionLost error.
        /// </summary>
        public void QueueRequest<T>(Request<T> request, RequestReceiver<T> receiver, bool limitedRetries, int retryLimit = 3) where T : Response
        {
            QueueRequest<T>(request, receiver, false, limitedRetries, retryLimit);
        }

        /// <summary>
        /// Lets callers mix their own jobs with requests; Update runs them the same way.
        /// </summary>
        public void QueueJob(QueueJob queueJob, bool addFirstInQueue)
        {
            if (addFirstInQueue)
            {
                jobQueue.AddFirst(queueJob);
            }
            else
            {
                jobQueue.AddLast(queueJob);
            }
        }

        /// <summary>
        /// Reloads the stored list and queues at the back every request not already marked Queued.
        /// They go through the raw overload with no receiver, so their replies only update the
        /// stored list and the log, and the login wait is bypassed.
        /// </summary>
        public void QueuePersistedRequests()
        {
            if (Persistence == null)
            {
                return;
            }
            PersistedRequests persistedRequests = Persistence.Get<PersistedRequests>(PersistedRequestKey, new PersistedRequests());
            foreach (RawRequest request in persistedRequests.Requests)
            {
                if (!request.Queued)
                {
                    QueueRequest(request, null, false);
                }
            }
        }

        /// <summary>
        /// Counts only jobs waiting in jobQueue; the running job and requests parked for login are
        /// not included.
        /// </summary>
        public int GetRequestsOut()
        {
            return jobQueue.Count;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Stamps shared fields onto the typed request, converts it to a RawRequest with its retry
        /// settings, and stores it first when it is marked persisted. It then builds the internal
        /// receiver that parses the reply body back into T.
        /// </summary>
        private void QueueRequest<T>(Request<T> request, RequestReceiver<T> receiver, bool addFirstInQueue, bool limitedRetries, int retryLimit = 3) where T : Response
        {
            request.platform = Platform;
            request.deviceModel = DeviceModel;
            request.osVersion = OSVersion;
            request.version = Version;
            request.locale = Locale;
            request.premium = Premium;
            request.applicationId = ApplicationID;
            request.applicationKey = ApplicationKey;
            request.applicationActivityStatus = ApplicationActivityStatus;

            RawRequest rawRequest = Davinci.SerializeRequest<T>(request);
            rawRequest.LimitedRetries = limitedRetries;
            rawRequest.RetryLimit = retryLimit;

            // Persisting happens before any parking, so a request parked for login is already
            // stored.
            if (rawRequest.Persisted)
            {
                PersistRequest(rawRequest);
            }

            // On success the body is parsed once and shared by the receiver and every listener,
            // each call wrapped in try/catch so one throwing callback does not stop the rest; on
            // error only the receiver hears about it.
            InternalRequestReceiver receiveDelegate = delegate(string responseBody, Error error) {
                if (error==null)
                {
                    T response = Davinci.DeserializeResponse<T>(responseBody);
                    if (receiver != null)
                    {
                        try
                        {
                            receiver(response, null);
                        }
                        catch (Exception e)
                        {
                            UnityEngine.Debug.LogError("An error occured when executing a request receiver (" + receiver + ")");
                            UnityEngine.Debug.LogException(e);
                        }
                    }
                    if (rawRequest.RequestType != null && listeners.ContainsKey(rawRequest.RequestType))
                    {
                        foreach (object obj in listeners[rawRequest.RequestType])
                        {
                            try
                            {
                                ((Delegate)obj).DynamicInvoke(rawRequest.RequestType, response);
                            }
                            catch (Exception e)
                            {
                                UnityEngine.Debug.LogError("An error occured when executing a request listener (" + obj + ")");
                                UnityEngine.Debug.LogException(e);
                            }
                        }
                    }
                }
                else if (receiver != null)
                {
                    receiver(null, error);
                }
            };

            // A parked request keeps its front-or-back choice in the wait queue and stays there
            // until a login-type reply succeeds.
            if ((IsLoggedOut) && rawRequest.RequiresLogin)
            {
                WaitingForLoginRequest pendingRequest = new WaitingForLoginRequest(){_rawRequest = rawRequest, _receiveDelegate = receiveDelegate};
                if (addFirstInQueue)
                {
                    waitingForLoginQueue.AddFirst(pendingRequest);
                }
                else {
                    waitingForLoginQueue.AddLast(pendingRequest);
                }
                return;
            }

            QueueRequest(rawRequest, receiveDelegate, addFirstInQueue);

        }

        /// <summary>
        /// Wraps the request in a QueueJob. Its start step stamps the current user id, session and
        /// local timestamp, signs and sends. Its done check polls the HTTP response, and its end
        /// step sorts the reply into retry, error or success.
        /// </summary>
        private void QueueRequest(RawRequest rawRequest, InternalRequestReceiver receiver, bool addFirstInQueue)
        {
            QueueJob job = new QueueJob(() => {
                    rawRequest.userId = UserId;
                    rawRequest.session = Session;

                    rawRequest.localTimestamp = Convert.ToString(Utils.GetLocalEpochTimestamp());

                    Davinci.SignRequest(rawRequest);

                    ExecuteResponse executeResponse = ExecuteRequest(rawRequest);

                    return new QueueJob.QueueJobStartMethodReturn(
                            () => executeResponse.Response.Done
                            , delegate() {
                                string url = GetURL(executeResponse.Request.URI);
                                // Connection failures: the retry goes to the front of the queue,
                                // so it runs before anything else once the backoff set by
                                // QueueWait has elapsed.
                                if (executeResponse.Response.Error)
                                {
                                    if (rawRequest.LimitedRetries)
                                    {
                                        // With RetryLimit 3, Retries values 0, 1 and 2 each allow
                                        // a retry and 3 aborts, giving four attempts in all.
                                        if (rawRequest.Retries < rawRequest.RetryLimit)
                                        {
                                            // QueueWait runs inside the format call to set the
                                            // delay, and the logged attempt count is read before
                                            // the increment.
                                            UnityEngine.Debug.Log(string.Format("Request({0}): Failed to connect, retry attempts: {1} - Next retry in {2} seconds", url, rawRequest.Retries, QueueWait()));
                                            rawRequest.Retries++;
                                            QueueRequest(rawRequest, receiver, true);
                                        }
                                        else
                                        {
                                            QueueWaitReset();
                                            if (rawRequest.Persisted)
                                            {
                                                RemovePersistedRequest(rawRequest);
                                            }
                                            UnityEngine.Debug.Log(string.Format("max ({0}) retries reached for {1}, aborting!!", rawRequest.RetryLimit, url));
                                            if (receiver != null)
                                            {
                                                receiver(null,
                                                            new ConnectorError(string.Format("max ({0}) retries reached for {1}, aborting!!", rawRequest.RetryLimit, url), ConnectorErrorReason.ConnectionLost));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without a limit the request is retried indefinitely,
                                        // while the backoff keeps growing up to its 120-second
                                        // cap.
                                        UnityEngine.Debug.Log(string.Format("Request({0}): Failed to connect, retrying in {1} sec, reason={2}", url, QueueWait(), executeResponse.Response.ErrorMessage));
                                        QueueRequest(rawRequest, receiver, true);
                                    }
                                }
                                else if (executeResponse.Response.Status == 500)
                                {
                                    // A 500 reply carries an encrypted server error; the backoff
                                    // resets because the server did answer.
                                    QueueWaitReset();
                                    string decryptedBody = Davinci.DeserializeResponseToString(executeResponse.Request.EncryptionKey,
                                        executeResponse.Request.EncryptionSalt,
                                        executeResponse.Response.Body);
                                    UnityEngine.Debug.LogWarning("Received Response(" + url + "): " + Regex.Unescape(decryptedBody));
                                    ServerError errorResponse = Davinci.DeserializeErrorResponse(decryptedBody);
                                    
                                    // A "force upgrade" message raises ForceUpgradeReceivedEvent
                                    // and sets Stop, so Update does nothing more; unlike other 500
                                    // replies, it keeps the persisted copy.
                                    if("force upgrade".Equals(errorResponse.ServerMessage))
                                    {
                                        if(this.ForceUpgradeReceivedEvent != null)
                                        {
                                            this.ForceUpgradeReceivedEvent();
                                        }
                                        this.Stop = true;        
                                    }
                                    else
                                    {
                                        if (rawRequest.Persisted) 
                                        {
                                            RemovePersistedRequest(rawRequest);
                                        }
                                    }
                                    
                                    if (receiver != null) 
                                    {
                                        // The receiver gets a ServerError parsed from the same
                                        // decrypted body.
                                        receiver(null, Davinci.DeserializeErrorResponse(decryptedBody));
                                    }
                                }
                                else if (executeResponse.Response.Status == 200)
                                {
                                    // Only a 200 reply hands on its decrypted body as success; the
                                    // internal receiver then parses it into the response type.
                                    QueueWaitReset();
                                    string decryptedBody = Davinci.DeserializeResponseToString(executeResponse.Request.EncryptionKey,
                                        executeResponse.Request.EncryptionSalt,
                                        executeResponse.Response.Body);
                                    UnityEngine.Debug.Log("Received Response(" + url + "): " + Regex.Unescape(decryptedBody));
                                    if (rawRequest.Persisted)
                                    {
                                        RemovePersistedRequest(rawRequest);
                                    }
                                    if (receiver != null)
                                    {
                                        receiver(decryptedBody, null);
                                    }
                                }
                                else
                                {
                                    // Any other status is a final failure: no retry, the persisted
                                    // copy is dropped, and the receiver gets
                                    // InvalidHTTPStatusCode.
                                    QueueWaitReset();
                                    UnityEngine.Debug.LogWarning(string.Format("server returned an invalid status code ({0})", executeResponse.Response.Status));
                                    if (rawRequest.Persisted) 
                                    {
                                        RemovePersistedRequest(rawRequest);
                                    }
                                    if (receiver != null) 
                                    {
                                        receiver(null, new ConnectorError(string.Format("invalid status code ({0}", executeResponse.Response.Status), ConnectorErrorReason.InvalidHTTPStatusCode));
                                    }
                                }
                                rawRequest.Queued = false;
                            }
                    );
                }
            );

            if (addFirstInQueue)
            {
                jobQueue.AddFirst(job);
            }
            else
            {
                jobQueue.AddLast(job);
            }

            // Marks the request so QueuePersistedRequests will not add it again; the end step sets
            // the flag back to false.
            rawRequest.Queued = true;
        }

        /// <summary>
        /// Stamps the session and timestamp and signs once more just before encrypting. It then
        /// posts the encrypted body with the salt, hex-encoded, in the payload-session header.
        /// </summary>
        private ExecuteResponse ExecuteRequest(RawRequest request)
        {
            request.session = this.Session;
            request.localTimestamp = Convert.ToString(Utils.GetLocalEpochTimestamp());

            Davinci.SignRequest(request);

            SerializedRequest serializedRequest = Davinci.SerializeRequest(request, this.sharedKey);
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            headers.Add("User-Agent", this.UserAgent);
            headers.Add("payload-session", Encryption.ByteArrayToHexString(serializedRequest.EncryptionSalt));

            string url = GetURL(request.URI);

            UnityEngine.Debug.Log("Request(" + url + ")");

            // The response comes back at once and is polled through Done by the job, not awaited
            // here.
            HttpResponse response = this.Executor.Request(url, serializedRequest.EncryptedBody, headers);
            return new ExecuteResponse() { Request = serializedRequest, Response = response };
        }

        /// <summary>
        /// For application id 1, '/common/' becomes '/rumble/' except on paths ending in
        /// listExternalInvites or registerCustomEvent; for example '/common/getX' becomes ApiUrl +
        /// '/rumble/getX'.
        /// </summary>
        private string GetURL(string uri)
        {
            if (ApplicationID == 1 && !uri.EndsWith("listExternalInvites") && !uri.EndsWith("registerCustomEvent"))
            {
                uri = uri.Replace("/common/", "/rumble/");
            }

            return ApiUrl + uri;
        }

        /// <summary>
        /// Sets the delay to 5 × 2^multiplier, capped at 120, then raises the multiplier, so
        /// successive failures wait 5, 10, 20, 40, 80 and then 120 seconds until a reset.
        /// </summary>
        private double QueueWait()
        {
            queueWait = 5 * System.Math.Pow(2, queueWaitMultiplier);
            if (queueWait > 120)
            {
                queueWait = 120;
            }
            queueWaitMultiplier++;
            return queueWait;
        }

        /// <summary>
        /// Resets only the exponent; a delay that is already set still runs out in Update.
        /// </summary>
        private void QueueWaitReset()
        {
            queueWaitMultiplier = 0;
        }

        /// <summary>
        /// Logged out means UserId 0 or an empty or null Session; this does not consult LoggedIn.
        /// </summary>
        private bool IsLoggedOut
        {
            get
            {
                return UserId == 0 || String.IsNullOrEmpty(Session);
            }
        }

        /// <summary>
        /// Reads, appends to and writes back the whole list under one key; without Persistence
        /// nothing is stored.
        /// </summary>
        private void PersistRequest(RawRequest request)
        {
            if (Persistence == null)
            {
                return;
            }
            PersistedRequests persistedRequests = Persistence.Get<PersistedRequests>(PersistedRequestKey, new PersistedRequests());
            persistedRequests.Requests.Add(request);
            Persistence.Put(PersistedRequestKey, persistedRequests);
        }

        /// <summary>
        /// Same read-modify-write; List.Remove drops the first entry equal to the given request.
        /// </summary>
        private void RemovePersistedRequest(RawRequest request)
        {
            if (Persistence == null)
            {
                return;
            }
            PersistedRequests persistedRequests = Persistence.Get<PersistedRequests>(PersistedRequestKey, new PersistedRequests());
            persistedRequests.Requests.Remove(request);
            Persistence.Put(PersistedRequestKey, persistedRequests);
        }

        #endregion
    }
}
