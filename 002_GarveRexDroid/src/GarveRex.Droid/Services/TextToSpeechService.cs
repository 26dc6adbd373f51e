/*
 * Speaks text through Android's TextToSpeech engine, which starts asynchronously. Speak calls
 * Init, which creates the engine only when none exists, and the engine later calls OnInit on this
 * object. On success OnInit runs the requests queued meanwhile; on failure it shuts the engine
 * down and drops it, so the next Speak creates a fresh one. Dispose stops and releases the engine
 * and clears readiness.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Speech.Tts;
using GarveRex.Portable.Model.Helpers;
using GarveRex.Portable.Services.Interfaces;

namespace GarveRex.Droid.Services
{
    public class TextToSpeechService : Java.Lang.Object, ITextToSpeech, TextToSpeech.IOnInitListener
    {
        private TextToSpeech _engine;
        private bool _isReady;
        /// <summary>
        /// Requests made before OnInit. The list is emptied after every OnInit, so after a failed
        /// start these requests are dropped, not retried.
        /// </summary>
        private readonly List<Action> _waitingForEngine = new List<Action>();

        public void Init()
        {
            if (_engine == null)
                _engine = new TextToSpeech(Application.Context, this);
        }

        public void OnInit(OperationResult status)
        {
            _isReady = status == OperationResult.Success;
            if (_isReady)
            {
                foreach (var speak in _waitingForEngine)
                    speak();
            }
            else
            {
                // the next request starts the engine again
                _engine?.Shutdown();
                _engine = null;
            }
            _waitingForEngine.Clear();
        }

        public void Speak(string text, bool queue = false, CrossLocale? crossLocale = null, float? pitch = null, float? speakRate = null, float? volume = null)
        {
            Init();

            Action speak = () =>
            {
                _engine.SetPitch(pitch ?? 1f);
                _engine.SetSpeechRate(speakRate ?? 1f);
                // Flush cuts off whatever is being spoken, while Add waits for it to finish.
                _engine.Speak(text, queue ? QueueMode.Add : QueueMode.Flush, null, null);
            };

            // The engine speaks once it has started.
            if (_isReady)
                speak();
            else
                _waitingForEngine.Add(speak);
        }

        public IEnumerable<CrossLocale> GetInstalledLanguages()
        {
            return new List<CrossLocale>();
        }

        void IDisposable.Dispose()
        {
            if (_engine == null)
                return;

            _engine.Stop();
            _engine.Shutdown();
            _engine = null;
            _isReady = false;
        }
    }
}
