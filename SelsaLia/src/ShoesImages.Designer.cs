namespace SelsaLia {
    internal class ShoesImages {
        public string MainImage {
            get; internal set;
        }
        public string LBArrow {
            get; internal set;
        }
        public string RBArrow {
            get; internal set;
        }
        public string LPArrow {
            get; internal set;
        }
        public string RPArrow {
            get; internal set;
        }
        public string ChaussureDessous {
            get; internal set;
        }
        public string ChaussureUsure {
            get; internal set;
        }
    }
}
