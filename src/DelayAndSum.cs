/*
 * Running sum over a window of sumLength samples that lags the input by delayLength samples. It is
 * kept in a circular buffer of sumLength + delayLength slots.
 */
namespace LongChat
{
    class DelayAndSum
    {
        int sumLength;
        int delayLength;
        double[] dataArray;
        int index;
        double sum;
        double mean;

        public DelayAndSum(int _sumLength,int _delayLength)
        {
            sumLength = _sumLength;
            delayLength = _delayLength;
            sum = 0;
            mean = 0;
            index = 0;
            dataArray = new double[sumLength+delayLength];
        }
        public double Sum(double data)
        {
            sum = sum - dataArray[index];
            dataArray[index] = data;

            // Adds the sample from delayLength calls ago and drops the one from sumLength +
            // delayLength ago. For example, with sizes 3 and 2 the result is x[n-4] + x[n-3] +
            // x[n-2].
            sum += dataArray[(index + sumLength)%dataArray.Length];

            index = (index + 1)%dataArray.Length;
            return sum;
        }

        public double Sum()
        {
            return sum;
        }

        public double Mean()
        {
            return sum/ sumLength;
        }
    }
}
