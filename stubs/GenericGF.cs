// Working replacement for the Reed-Solomon field library that ReedSolomonDecoder is written
// against (GenericGF, GenericGFPoly) and its encoder, which no package registry serves here.
// Written from the decoder's calls: polynomials keep their coefficients as given, highest power
// first, leading zeros included.
namespace LongChat
{
    /// <summary>
    /// GF(size) built from the primitive polynomial, with exp and log tables.
    /// </summary>
    public sealed class GenericGF
    {
        private readonly int[] expTable;
        private readonly int[] logTable;

        public int Size { get; }
        public int GeneratorBase { get; }

        public GenericGF(int primitive, int size, int generatorBase)
        {
            Size = size;
            GeneratorBase = generatorBase;
            expTable = new int[size];
            logTable = new int[size];
            int x = 1;
            for (int i = 0; i < size; i++)
            {
                expTable[i] = x;
                x <<= 1;
                if (x >= size)
                {
                    x ^= primitive;
                    x &= size - 1;
                }
            }
            for (int i = 0; i < size - 1; i++)
            {
                logTable[expTable[i]] = i;
            }
        }

        public static int addOrSubtract(int a, int b)
        {
            return a ^ b;
        }

        public int exp(int a)
        {
            return expTable[a];
        }

        public int log(int a)
        {
            return logTable[a];
        }

        public int inverse(int a)
        {
            return expTable[Size - 1 - logTable[a]];
        }

        public int multiply(int a, int b)
        {
            if (a == 0 || b == 0)
            {
                return 0;
            }
            return expTable[(logTable[a] + logTable[b]) % (Size - 1)];
        }
    }

    /// <summary>
    /// A polynomial over a GenericGF; Coefficients is the array itself, highest power first.
    /// </summary>
    public sealed class GenericGFPoly
    {
        private readonly GenericGF field;

        public int[] Coefficients { get; }

        public int Degree { get { return Coefficients.Length - 1; } }

        /// <summary>
        /// The callers pass false: the coefficients are kept as given, leading zeros included.
        /// </summary>
        public GenericGFPoly(GenericGF field, int[] coefficients, bool trimLeadingZeros)
        {
            this.field = field;
            Coefficients = coefficients;
        }

        public int getCoefficient(int degree)
        {
            return Coefficients[Coefficients.Length - 1 - degree];
        }

        public int evaluateAt(int a)
        {
            int result = 0;
            foreach (int coefficient in Coefficients)
            {
                result = GenericGF.addOrSubtract(field.multiply(a, result), coefficient);
            }
            return result;
        }

        /// <summary>
        /// Adds term by term, aligned at the lowest power; the result is as long as the longer.
        /// </summary>
        public GenericGFPoly addOrSubtract(GenericGFPoly other)
        {
            int[] longer = Coefficients.Length >= other.Coefficients.Length ? Coefficients : other.Coefficients;
            int[] shorter = longer == Coefficients ? other.Coefficients : Coefficients;
            int[] sum = (int[])longer.Clone();
            int offset = longer.Length - shorter.Length;
            for (int i = 0; i < shorter.Length; i++)
            {
                sum[offset + i] = GenericGF.addOrSubtract(longer[offset + i], shorter[i]);
            }
            return new GenericGFPoly(field, sum, false);
        }

        public GenericGFPoly multiply(int scalar)
        {
            int[] product = new int[Coefficients.Length];
            for (int i = 0; i < Coefficients.Length; i++)
            {
                product[i] = field.multiply(Coefficients[i], scalar);
            }
            return new GenericGFPoly(field, product, false);
        }

        public GenericGFPoly multiply(GenericGFPoly other)
        {
            int[] product = new int[Coefficients.Length + other.Coefficients.Length - 1];
            for (int i = 0; i < Coefficients.Length; i++)
            {
                for (int j = 0; j < other.Coefficients.Length; j++)
                {
                    product[i + j] = GenericGF.addOrSubtract(product[i + j], field.multiply(Coefficients[i], other.Coefficients[j]));
                }
            }
            return new GenericGFPoly(field, product, false);
        }
    }

    /// <summary>
    /// Systematic Reed-Solomon encoder: the generator's roots are alpha^(i + GeneratorBase).
    /// </summary>
    public sealed class ReedSolomonEncoder
    {
        private readonly GenericGF field;

        public ReedSolomonEncoder(GenericGF field)
        {
            this.field = field;
        }

        /// <summary>
        /// The data stands first in toEncode; the last ecBytes places receive the parity, the
        /// remainder of data · x^ecBytes divided by the generator.
        /// </summary>
        public void Encode(int[] toEncode, int ecBytes)
        {
            GenericGFPoly generator = new GenericGFPoly(field, new int[] { 1 }, false);
            for (int i = 0; i < ecBytes; i++)
            {
                generator = generator.multiply(new GenericGFPoly(field, new int[] { 1, field.exp(i + field.GeneratorBase) }, false));
            }
            int dataBytes = toEncode.Length - ecBytes;
            int[] remainder = new int[toEncode.Length];
            System.Array.Copy(toEncode, remainder, dataBytes);
            for (int i = 0; i < dataBytes; i++)
            {
                int coefficient = remainder[i];
                for (int j = 1; j <= ecBytes; j++)
                {
                    remainder[i + j] = GenericGF.addOrSubtract(remainder[i + j], field.multiply(generator.Coefficients[j], coefficient));
                }
            }
            System.Array.Copy(remainder, dataBytes, toEncode, dataBytes, ecBytes);
        }
    }
}
