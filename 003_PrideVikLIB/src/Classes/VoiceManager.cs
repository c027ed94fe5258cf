using System.Speech.Recognition;
using PrideVik.LIB.Controls;

namespace PrideVik.LIB.Classes
{
    /// <summary>
    /// Voice commands of the scanner window: the phrases of Tools.phraseList, once heard, run the
    /// window's matching command (wndUsolScanner.ExecuteCommand) until Desactivate.
    /// </summary>
    public class VoiceManager
    {
        private readonly SpeechRecognitionEngine engine = new SpeechRecognitionEngine();

        public VoiceManager(wndUsolScanner window)
        {
            engine.LoadGrammar(new Grammar(new GrammarBuilder(new Choices(Tools.phraseList.ToArray()))));
            engine.SpeechRecognized += (s, e) => window.Dispatcher.Invoke(() => window.ExecuteCommand(e.Result.Text));
            engine.SetInputToDefaultAudioDevice();
            engine.RecognizeAsync(RecognizeMode.Multiple);
        }

        public void Desactivate()
        {
            engine.RecognizeAsyncCancel();
            engine.Dispose();
        }
    }
}
