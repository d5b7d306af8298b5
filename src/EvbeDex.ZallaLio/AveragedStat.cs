/*
 * Keeps a running integer sum and sample count and reports their truncated mean, with a count of
 * -1 marking that no sample has arrived since creation or Reset.
 */
using System.Xml.Serialization;

namespace EvbeDex.ZallaLio
{
    public class AveragedStat
    {

        public int sampleCount = -1;

        public int sampleSum = 0;

        public int AveragedValue
        {
            get
            {
                if (sampleCount == -1 || sampleCount == 0 || sampleSum == 0)
                    return 0;
                else
                    return sampleSum / sampleCount;
            }
        }

        public void AddSample(int val)
        {
            if (sampleCount == -1)
                sampleCount = 0;
            sampleSum += val;
            sampleCount++;
        }

        public void Reset()
        {
            sampleCount = -1;
            sampleSum = 0;
        }
    }
}
