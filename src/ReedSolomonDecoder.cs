using System;
using System.Collections.Generic;
using System.Linq;

namespace LongChat
{
    /// <summary>
    /// Reed-Solomon error and erasure decoder over the given field. Array index j of received
    /// stands for polynomial power Length - 1 - j.
    /// </summary>
    public sealed class ReedSolomonDecoder
    {
        private readonly GenericGF field;

        public ReedSolomonDecoder(GenericGF field)
        {
            this.field = field;
        }

        /// <summary>
        /// <p>Decodes given set of received codewords, which include both data and error-correction
        /// codewords. Really, this means it uses Reed-Solomon to detect and correct errors, in-place,
        /// in the input.</p>
        /// </summary>
        /// <param name="received">data and error-correction codewords</param>
        /// <param name="twoS">number of error-correction code-words present in received</param>
        public bool Decode(int[] received, int twoS)
        {
            return Decode(received, twoS, (int[]) null);
        }

        /// <summary>
        /// <p>Decodes given set of received codewords, which include both data and error-correction
        /// codewords. Really, this means it uses Reed-Solomon to detect and correct errors, in-place,
        /// in the input.</p>
        /// </summary>
        /// <param name="received">data and error-correction codewords</param>
        /// <param name="twoS">number of error-correction code-words present in received</param>
        /// <param name="erasurePos">positions of erasures, if any</param>
        public bool Decode(int[] received, int twoS, int[] erasurePos)
        {
            // A code word holds at most Size - 1 symbols; with a field of size 256, that is 255.
            if (received.Length >= (int)field.Size)
                throw new ArgumentException("Message is too long for this field", "received");
            if (twoS <= 0)
                throw new ArgumentException("No error correction bytes provided", "twoS");
            if (received.Length - twoS <= 0)
                throw new ArgumentException("No data bytes provided", "twoS");
            int[] signalArray = new int[twoS];
            bool flag = true;
            // Erased symbols are zeroed in the caller's array before the count check, so received
            // is changed even when false is returned. An erasure index outside received throws.
            if (erasurePos == null)
            {
                erasurePos = new int[0];
            }
            else
            {
                foreach (var erasure in erasurePos)
                {
                    received[erasure] = 0;
                }
            }
            // More erasures than check symbols cannot be corrected.
            if (erasurePos.Length > twoS)
                return false;

            GenericGFPoly genericGfPoly1 = new GenericGFPoly(field, received, false);

            // Syndromes are received evaluated at α^(index + GeneratorBase), stored in reverse so
            // syndrome 0 ends up last. All zero means no detectable error, and received is left as
            // is.
            for (int index = 0; index < twoS; ++index)
            {
                int num = genericGfPoly1.evaluateAt(field.exp(index + (int) field.GeneratorBase));
                signalArray[signalArray.Length - 1 - index] = num;
                if (num != 0)
                    flag = false;
            }
            if (flag)
                return true;

            GenericGFPoly genericGfPoly2 = new GenericGFPoly(field, signalArray, false);
            // Forney syndromes remove the known erasures, so Berlekamp-Massey runs
            // erasurePos.Length fewer steps and looks only for unknown errors.
            GenericGFPoly forneyPoly = this.calculateForneySyndromes(genericGfPoly2, erasurePos, received.Length);
            GenericGFPoly errorLocator = this.runBerlekampMasseyAlgorithm(forneyPoly, erasurePos.Length);
            if (errorLocator == null)
                return false;
            int[] errorLocations = this.findErrorLocations(errorLocator);
            if (errorLocations == null)
                return false;
            int[] numArray2 = new int[errorLocations.Length];
            for (int index = 0; index < errorLocations.Length; ++index)
                numArray2[index] = field.log(errorLocations[index]);
            int[] errataLocations = new int[erasurePos.Length];
            for (int index = 0; index < erasurePos.Length; ++index)
                errataLocations[index] = received.Length - 1 - erasurePos[index];
            // Errors first, then erasures; errorLocations1 and the magnitudes keep this order,
            // which decides the received slot each magnitude corrects.
            int[] errorPositions = new int[numArray2.Length + errataLocations.Length];
            Array.Copy((Array)numArray2, 0, (Array)errorPositions, 0, numArray2.Length);
            Array.Copy((Array)errataLocations, 0, (Array)errorPositions, numArray2.Length, errataLocations.Length);
            GenericGFPoly errataLocator = this.findErrataLocator(errorPositions);
            GenericGFPoly errorEvaluator = this.findErrorEvaluator(genericGfPoly2, errataLocator);
            if (errorEvaluator == null)
                return false;
            int[] errorLocations1 = new int[errorPositions.Length];
            for (int index = 0; index < errorPositions.Length; ++index)
                errorLocations1[index] = field.exp(errorPositions[index]);
            int[] errorMagnitudes = this.findErrorMagnitudes(errorEvaluator, errorLocations1);
            if (errorMagnitudes == null)
                return false;
            for (int index = 0; index < errorLocations1.Length; ++index)
            {
                // A located power beyond the message gives a negative index, meaning the word
                // cannot be decoded.
                int num1 = received.Length - 1 - field.log(errorLocations1[index]);
                if (num1 < 0)
                    return false;
                received[num1] = GenericGF.addOrSubtract(received[num1], errorMagnitudes[index]);
            }
            // Checked again after correction: nonzero syndromes return false, with received
            // already changed.
            GenericGFPoly genericGfPoly3 = new GenericGFPoly(field, received, false);
            bool flag1 = false;
            for (int index = 0; index < twoS; ++index)
            {
                if (genericGfPoly3.evaluateAt(field.exp(index + (int) field.GeneratorBase)) != 0)
                    flag1 = true;
            }
            return !flag1;

        }

        /// <summary>
        /// Folds each erasure locator into the syndromes. It works on a copy, so the syndromes
        /// passed in are not altered. With no positions, the copy is returned as is.
        /// </summary>
        internal GenericGFPoly calculateForneySyndromes(GenericGFPoly syndromes, int[] positions, int messageLength)
        {
            int[] positionArray = new int[positions.Length];
            for (var index = 0; index < positions.Length; ++index)
                positionArray[index] = messageLength - 1 - positions[index];
            int length = syndromes.Coefficients.Length;
            var destinationArray = new int[syndromes.Coefficients.Length];
            Array.Copy((Array) syndromes.Coefficients, 0, (Array) destinationArray, 0, syndromes.Coefficients.Length);
            GenericGFPoly a = new GenericGFPoly(field, destinationArray, false);
            for (int index = 0; index < positions.Length; ++index)
            {
                int b = field.exp(positionArray[index]);
                // Goes up through the coefficients so each step reads coefficient + 1 before it is
                // overwritten; the last one stays unchanged.
                for (int coefficientIndex = 0; coefficientIndex < a.Coefficients.Length - 1; ++coefficientIndex)
                    a.Coefficients[length - coefficientIndex - 1] = GenericGF.addOrSubtract(
                        field.multiply(a.getCoefficient(coefficientIndex), b),
                        a.getCoefficient(coefficientIndex + 1));
            }
            return a;
        }

        /// <summary>
        /// genericGfPoly1 is the error locator and genericGfPoly2 the previous one; index2 is each
        /// step's discrepancy.
        /// </summary>
        internal GenericGFPoly runBerlekampMasseyAlgorithm(GenericGFPoly syndrome, int erasureCount)
        {
            GenericGFPoly genericGfPoly1 =  new GenericGFPoly(field, new int[1]
            {
                1
            }, false);
            GenericGFPoly genericGfPoly2 = new GenericGFPoly(field, new int[1]
            {
                1
            }, false);
            for (int index1 = 0; index1 < syndrome.Coefficients.Length - erasureCount; ++index1)
            {
                int index2 = syndrome.getCoefficient(index1);
                for (int index3 = 1; index3 < genericGfPoly1.Coefficients.Length; ++index3)
                    index2 ^= field.multiply(genericGfPoly1.getCoefficient(index3), syndrome.getCoefficient(index1 - index3));
                List<int> intList = new List<int>((IEnumerable<int>) genericGfPoly2.Coefficients);
                // Appending a zero shifts the previous locator up one power.
                intList.Add(0);
                genericGfPoly2 = new GenericGFPoly(field, intList.ToArray(), false);
                if (index2 != 0)
                {
                    // When the old locator has grown longer, the two swap places, scaled by the
                    // discrepancy and its inverse, before the update.
                    if (genericGfPoly2.Coefficients.Length > genericGfPoly1.Coefficients.Length)
                    {
                        GenericGFPoly genericGfPoly3 = genericGfPoly2.multiply(index2);
                        genericGfPoly2 = genericGfPoly1.multiply(field.inverse(index2));
                        genericGfPoly1 = genericGfPoly3;
                    }
                    genericGfPoly1 = genericGfPoly1.addOrSubtract(genericGfPoly2.multiply(index2));
                }
            }
            List<int> intList1 = new List<int>((IEnumerable<int>) genericGfPoly1.Coefficients);
            // Drops zero leading coefficients so Degree reflects the real error count.
            while (System.Convert.ToBoolean(intList1.Count) && intList1[0] == 0)
                intList1.RemoveAt(0);
            genericGfPoly1 = new GenericGFPoly(field, intList1.ToArray(), false);
            return genericGfPoly1;
        }


        /// <summary>
        /// Product over the positions of (1 + α^p·x); an empty list gives the constant 1.
        /// </summary>
        private GenericGFPoly findErrataLocator(int[] errorPositions)
        {
            GenericGFPoly genericGfPoly = new GenericGFPoly(this.field, new int[1]
            {
                1
            }, false);
            foreach (int errorPosition in errorPositions)
                genericGfPoly = genericGfPoly.multiply(new GenericGFPoly(this.field, new int[1]
                {
                    1
                }, false).addOrSubtract(new GenericGFPoly(this.field, new int[2]
                {
                    this.field.exp(errorPosition),
                    0
                }, false)));
            return genericGfPoly;
        }

        /// <summary>
        /// Keeps the lowest deg Λ coefficients of syndrome × locator. Null when the locator is a
        /// constant, as nothing is then left to evaluate.
        /// </summary>
        private GenericGFPoly findErrorEvaluator(GenericGFPoly syndrome, GenericGFPoly errataLocations)
        {
            int[] coefficients = syndrome.multiply(errataLocations).Coefficients;
            int[] destinationArray = new int[errataLocations.Coefficients.Length - 1];
            Array.Copy((Array)coefficients, coefficients.Length - errataLocations.Coefficients.Length + 1, (Array)destinationArray, 0, destinationArray.Length);
            if (destinationArray.Length == 0)
                return null;
            return new GenericGFPoly(this.field, destinationArray, false);
        }

        /// <summary>
        /// Chien search: tries every nonzero field element and stores the inverse of each root.
        /// Fewer roots than the degree means too many errors, so null.
        /// </summary>
        private int[] findErrorLocations(GenericGFPoly errorLocator)
        {
            int degree = errorLocator.Degree;
            // For a degree-1 locator, the x coefficient is taken as the location directly,
            // skipping the search.
            if (degree == 1)
                return new int[1]
                {
                    errorLocator.getCoefficient(1)
                };
            int[] errorLocations = new int[degree];
            int num1 = 0;
            for (int index = 1; index < this.field.Size && num1 < degree; ++index)
            {
                if (errorLocator.evaluateAt(index) == 0)
                {
                    errorLocations[num1] = this.field.inverse(index);
                    ++num1;
                }
            }
            if (num1 != degree)
                return null;
            return errorLocations;
        }

        /// <summary>
        /// Forney's formula: Ω(X⁻¹) divided by the product of (1 - X_j·X⁻¹) over the other
        /// locations. A zero product, from two equal locations, gives null.
        /// </summary>
        private int[] findErrorMagnitudes(GenericGFPoly errorEvaluator, int[] errorLocations)
        {
            int length = errorLocations.Length;
            int[] errorMagnitudes = new int[length];
            for (int index1 = 0; index1 < length; ++index1)
            {
                int num1 = this.field.inverse(errorLocations[index1]);
                int num2 = 1;
                for (int index2 = 0; index2 < length; ++index2)
                {
                    if (index1 != index2)
                        num2 = this.field.multiply(num2, GenericGF.addOrSubtract(1, this.field.multiply(errorLocations[index2], num1)));
                }
                if (num2 == 0)
                    return null;
                errorMagnitudes[index1] = this.field.multiply(errorEvaluator.evaluateAt(num1), this.field.inverse(num2));
                if (this.field.GeneratorBase != 0)
                    errorMagnitudes[index1] = this.field.multiply(errorMagnitudes[index1], num1);
            }
            return errorMagnitudes;
        }
    }
}
