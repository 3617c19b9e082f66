/*
 * Hosts coroutines for code that is not a MonoBehaviour: plain routines, repeating calls and
 * one-shot delayed calls. Every routine started here stops on application quit or when this
 * component is disabled or destroyed. The returned handles can be passed to Stop.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Common.Coroutine
{
    public class CoroutineHelper : MonoBehaviour
    {
        private void OnApplicationQuit()
        {
            StopAllCoroutines();
        }

        public UnityEngine.Coroutine Run(IEnumerator routine)
        {
            return StartCoroutine(routine);
        }

        public void Stop(UnityEngine.Coroutine routine)
        {
            StopCoroutine(routine);
        }

        /// <summary>
        /// Scheduled call, will be called periodically
        /// </summary>
        /// <param name="tick"> In seconds </param>
        public UnityEngine.Coroutine Schedule(Action function, float tick)
        {
            return StartCoroutine(SchedulePerform(function, tick));
        }

        /// <summary>
        /// Delayed call, will be called once after the given delay.
        /// </summary>
        public UnityEngine.Coroutine PerformWithDelay(Action function, float delay)
        {
            return StartCoroutine(DelayPerform(function, delay));
        }

        // Delayed
        private IEnumerator DelayPerform(Action function, float delay)
        {
            yield return new WaitForSeconds(delay);
            
            // A null function waits the delay and then does nothing.
            function?.Invoke();
        }

        // Scheduled
        private IEnumerator SchedulePerform(Action function, float delay)
        {
            // A tick under 0.1 seconds throws before the first call, so the function never runs.
            if (delay < 0.1f)
            {
                throw new Exception("Incorrect Delay Time");
            }
            
            // Calls first and then waits, so the first call is immediate. Example: a tick of 1
            // calls at 0, 1 and 2 seconds, until Stop is called or the host stops.
            while (true)
            {
                function?.Invoke();
                yield return new WaitForSeconds(delay);
            }
        }
    }
}
