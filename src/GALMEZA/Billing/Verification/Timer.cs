/*
 * Provides restartable timers built on Unity coroutines, which run on a host MonoBehaviour. Loop
 * waits on the subclass's TimerBehaviour, calls Stop if the timer is one-shot, and then invokes
 * the callback, while an infinite timer keeps repeating. BasicTimer waits a fixed number of
 * real-time seconds.
 */
using System.Collections;
using UnityEngine;

namespace GALMEZA.Billing.Verification
{
    public abstract class Timer
    {
        private MonoBehaviour _coroutineRunner;

        private OnTimerCompleteCallback _completeCallback;

        public bool IsInfinite { get; private set; }

        protected Timer(MonoBehaviour beh, OnTimerCompleteCallback callback, bool isInfitite)
        {
            _coroutineRunner = beh;

            _completeCallback = callback;

            IsInfinite = isInfitite;
        }

        private IEnumerator _loopCoroutine = null;

        /// <summary>
        /// True between Run and Stop; a one-shot timer reports false while its callback runs.
        /// </summary>
        public bool IsRunning
        {
            get { return _loopCoroutine != null; }
        }

        private IEnumerator Loop()
        {
            while (true)
            {
                yield return TimerBehaviour();

                if (!IsInfinite)
                {
                    // Stopping before the callback lets the callback call Run to start a fresh
                    // loop, as RequestVerification does with the reconnection timer.
                    Stop();
                }

                if(_completeCallback != null)
                {
                    _completeCallback(this);
                }
            }
        }

        protected abstract IEnumerator TimerBehaviour();

        /// <summary>
        /// Restarts from the beginning: the current loop is stopped first, so calling Run on a
        /// running timer resets its wait.
        /// </summary>
        public void Run()
        {
            Stop();

            if (_loopCoroutine == null)
            {
                _loopCoroutine = Loop();
            }

            _coroutineRunner.StartCoroutine(_loopCoroutine);
        }

        /// <summary>
        /// When the timer isn't running, this only clears the field, and the callback isn't
        /// invoked.
        /// </summary>
        public void Stop()
        {
            if (_loopCoroutine != null)
            {
                _coroutineRunner.StopCoroutine(_loopCoroutine);
            }

            _loopCoroutine = null;
        }
    }

    public class BasicTimer : Timer
    {
        private float _waitTime;

        public BasicTimer(MonoBehaviour beh, OnTimerCompleteCallback callback, bool isInfitite, float time) :
            base(beh, callback, isInfitite)
        {
            _waitTime = time;
        }

        protected override IEnumerator TimerBehaviour()
        {
            // The real-time wait ignores Time.timeScale, so slowing or pausing game time doesn't
            // delay the retries.
            yield return new WaitForSecondsRealtime(_waitTime);
        }
    }
}
