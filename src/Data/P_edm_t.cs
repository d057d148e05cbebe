/*
 * Wraps a changeable subject name; with no equality override, instances compare by reference.
 */
namespace Známky.Data {
    
    class Předmět {
        private string název;

        public Předmět(string název) {
            this.název = název;
        }

        public string Název {
            get { return název; }
            set { název = value; }
        }
    }
}
