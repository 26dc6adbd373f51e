// Stand-in for android.speech.tts.TextToSpeech: ready at once; each spoken text goes to the device log.
using Android.Content;
using Android.OS;
using Android.Runtime;
using StandIn;

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Success = 0
    }

    public enum QueueMode
    {
        Flush = 0,
        Add = 1
    }

    public class TextToSpeech : Java.Lang.Object
    {
        public TextToSpeech(Context context, IOnInitListener listener)
        {
            MainLoop.Post(() => listener?.OnInit(OperationResult.Success));
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            Device.Log("Speech", text);
            return OperationResult.Success;
        }

        /// <summary>
        /// The rate and pitch are ignored here, though Android applies them to later utterances.
        /// Stop and Shutdown do nothing.
        /// </summary>
        public OperationResult SetSpeechRate(float speechRate) => OperationResult.Success;

        public OperationResult SetPitch(float pitch) => OperationResult.Success;

        public OperationResult Stop() => OperationResult.Success;

        public void Shutdown()
        {
        }

        public interface IOnInitListener : IJavaObject
        {
            void OnInit(OperationResult status);
        }
    }
}
