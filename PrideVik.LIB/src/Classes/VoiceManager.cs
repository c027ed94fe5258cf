using System.Speech.Recognition;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// Voice commands of the scanner window (the phrases of Tools.phraseList): Desactivate stops
    /// the recognition.
    /// </summary>
    public class VoiceManager
    {
        private readonly SpeechRecognitionEngine engine = new SpeechRecognitionEngine();

        public void Desactivate()
        {
            engine.RecognizeAsyncCancel();
            engine.Dispose();
        }
    }
}
