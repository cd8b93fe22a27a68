/*
 * Plain holder for one analysis record: a double r, a short data sample, an integer index and a
 * double temp, each exposed through an unchecked get/set property.
 */
namespace LongChat {
    public class AnalysisData {
        private double _r;
        private short _data;
        private int _index;
        private double _temp;
        public double r {
            get { return _r; }
            set { _r = value; }
        }

        public short data {
            get { return _data; }
            set { _data = value; }
        }

        public int index {
            get { return _index; }
            set { _index = value; }
        }

        public double temp {
            get { return _temp; }
            set { _temp = value; }
        }
    }
}
