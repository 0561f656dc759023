/*
 * Runs a unit of work in two phases driven by QueueExecutor.Update. The start delegate runs once
 * and returns a done check and an end action. Done stays false until start has run and then polls
 * that check, and Update runs the end action once Done turns true.
 */
using System;

namespace DavinciConnector
{
    public class QueueJob
    {
        public class QueueJobStartMethodReturn
        {
            public QueueJobStartMethodReturn(Func<bool> doneMethod, FuncVoid endMethod)
            {
                DoneMethod = doneMethod;
                EndMethod = endMethod;
            }

            public FuncVoid EndMethod { get; private set; }

            public Func<bool> DoneMethod { get; private set; }
        }

        public bool InvokedStartMethod { get; private set; }

        public bool InvokedEndMethod { get; private set; }

        private Func<QueueJobStartMethodReturn> startMethod;

        public bool Done
        {
            get
            {
                if (startMethodReturn == null)
                {
                    return false;
                }
                return startMethodReturn.DoneMethod();
            }
        }

        private QueueJobStartMethodReturn startMethodReturn;

        public QueueJob(Func<QueueJobStartMethodReturn> startMethod)
        {
            this.startMethod = startMethod;
        }

        /// <summary>
        /// Repeat calls do nothing; the returned pair is kept for Done and InvokeEndMethod.
        /// </summary>
        public void InvokeStartMethod()
        {
            if (InvokedStartMethod)
            {
                return;
            }
            startMethodReturn = startMethod();
            InvokedStartMethod = true;
        }

        /// <summary>
        /// Depends on InvokeStartMethod having run, since the end action comes from its return
        /// value.
        /// </summary>
        public void InvokeEndMethod()
        {
            if (InvokedEndMethod)
            {
                return;
            }
            startMethodReturn.EndMethod();
            InvokedEndMethod = true;
        }
    }
}
