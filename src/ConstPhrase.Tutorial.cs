using I2.Loc;

/// <summary>
/// チュートリアルの定型文。
/// </summary>
public static partial class ConstPhrase
{
    /// <summary>
    /// The two who talk in the tutorial; TutorialPhrase.Idx picks one.
    /// </summary>
    public static string[] TutorialCharaNames
    {
        get { return new string[] { ScriptLocalization.Get("TutorialChara0"), ScriptLocalization.Get("TutorialChara1") }; }
    }

    /// <summary>
    /// The tutorial's talks: SetTiming picks a timing's lines, GetNextTutorialPhrase gives them one
    /// by one and then null. Each line is a localization term named after its timing.
    /// </summary>
    public class TutorialPhraseManager
    {
        public enum Timing
        {
            Timing1_1, Timing1_2, Timing1_2_, Timing1_2__, Timing1_3, Timing1_4, Timing1_5, Timing1_6, Timing1_7, Timing1_8,
            Timing1_9,
            Timing2_1, Timing2_2, Timing2_3, Timing2_4, Timing2_5, Timing2_6, Timing2_7, Timing2_7_,
            Timing3_1, Timing3_2, Timing3_2_, Timing3_3, Timing3_4, Timing3_5, Timing3_6, Timing3_7, Timing3_8, Timing3_9,
            Timing3_10,
            Timing4_1, Timing4_2,
            Timing5_1, Timing5_2, Timing5_3, Timing5_4, Timing5_5, Timing5_6, Timing5_6_, Timing5_6__,
        }

        public class TutorialPhrase
        {
            public int Idx;
            public string Msg;
        }

        /// <summary>
        /// One per button Deck1..Deck3.
        /// </summary>
        public static string[] DeckSelectTitle
        {
            get { return Terms("TutorialDeckSelectTitle"); }
        }

        public static string[] DeckSelectInfo
        {
            get { return Terms("TutorialDeckSelectInfo"); }
        }

        Timing timing;
        int line;

        public void SetTiming(Timing timing)
        {
            this.timing = timing;
            line = 0;
        }

        /// <summary>
        /// A timing has one line, said by the first character.
        /// </summary>
        public TutorialPhrase GetNextTutorialPhrase()
        {
            if (line > 0)
            {
                return null;
            }
            line++;
            return new TutorialPhrase { Idx = 0, Msg = ScriptLocalization.Get(timing.ToString()) };
        }

        static string[] Terms(string term)
        {
            return new string[] { ScriptLocalization.Get(term + "1"), ScriptLocalization.Get(term + "2"), ScriptLocalization.Get(term + "3") };
        }
    }
}
