/*
 * Reed-Solomon decoding over the field passed to the constructor, correcting the received symbols
 * in place and reporting success as a bool. Decode checks the input and computes the syndromes. It
 * takes the erasures out of them with the Forney step and finds the remaining error locator by
 * Berlekamp-Massey. It then finds the error roots by searching every nonzero field element, and
 * joins errors and erasures into a single errata locator. Evaluator and magnitudes come from that
 * locator, and the syndromes are checked again after correcting. Any step that cannot proceed
 * makes Decode return false rather than throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LongChat
{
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
            return Decode(received, twoS, null);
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
            // Positions are mapped to field powers, so the message must be shorter than the field
            // size; with Size 256 that allows at most 255 symbols.
            if (received.Length >= field.Size)
                throw new ArgumentException("Message is too long for this field", "received");
            if (twoS <= 0)
                throw new ArgumentException("No error correction bytes provided", "twoS");
            if (received.Length - twoS <= 0)
                throw new ArgumentException("No data bytes provided", "twoS");
            int[] syndromeCoefficients = new int[twoS];
            bool noError = true;
            // A null erasure list becomes empty so later code can read its Length without checks.
            // Listed erasure slots are zeroed before the count check below, so they stay zeroed
            // even when that check returns false.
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
            if (erasurePos.Length > twoS)
                return false;

            GenericGFPoly receivedPoly = new GenericGFPoly(field, received, false);

            // Syndrome i is the received polynomial evaluated at exp(i + GeneratorBase), stored in
            // reverse order, so syndrome 0 lands in the last slot.
            for (int index = 0; index < twoS; ++index)
            {
                int syndrome = receivedPoly.evaluateAt(field.exp(index + field.GeneratorBase));
                syndromeCoefficients[syndromeCoefficients.Length - 1 - index] = syndrome;
                if (syndrome != 0)
                    noError = false;
            }
            if (noError)
                return true;

            GenericGFPoly syndromePoly = new GenericGFPoly(field, syndromeCoefficients, false);
            // The Forney step cancels the erasures' share of the syndromes, so Berlekamp-Massey
            // only has to find the unknown errors.
            GenericGFPoly forneyPoly = this.calculateForneySyndromes(syndromePoly, erasurePos, received.Length);
            GenericGFPoly errorLocator = this.runBerlekampMasseyAlgorithm(forneyPoly, erasurePos.Length);
            if (errorLocator == null)
                return false;
            int[] errorLocations = this.findErrorLocations(errorLocator);
            if (errorLocations == null)
                return false;
            // Roots are field elements; log turns each into a power, which counts from the end of
            // the array.
            int[] errorPowers = new int[errorLocations.Length];
            for (int index = 0; index < errorLocations.Length; ++index)
                errorPowers[index] = field.log(errorLocations[index]);
            int[] errataLocations = new int[erasurePos.Length];
            for (int index = 0; index < erasurePos.Length; ++index)
                errataLocations[index] = received.Length - 1 - erasurePos[index];
            // Errors first, then erasures; allErrorLocations and the magnitudes keep this order,
            // which decides the received slot each magnitude corrects.
            int[] errorPositions = new int[errorPowers.Length + errataLocations.Length];
            Array.Copy(errorPowers, 0, errorPositions, 0, errorPowers.Length);
            Array.Copy(errataLocations, 0, errorPositions, errorPowers.Length, errataLocations.Length);
            GenericGFPoly errataLocator = this.findErrataLocator(errorPositions);
            GenericGFPoly errorEvaluator = this.findErrorEvaluator(syndromePoly, errataLocator);
            if (errorEvaluator == null)
                return false;
            int[] allErrorLocations = new int[errorPositions.Length];
            for (int index = 0; index < errorPositions.Length; ++index)
                allErrorLocations[index] = field.exp(errorPositions[index]);
            int[] errorMagnitudes = this.findErrorMagnitudes(errorEvaluator, allErrorLocations);
            if (errorMagnitudes == null)
                return false;
            for (int index = 0; index < allErrorLocations.Length; ++index)
            {
                int position = received.Length - 1 - field.log(allErrorLocations[index]);
                if (position < 0)
                    return false;
                received[position] = GenericGF.addOrSubtract(received[position], errorMagnitudes[index]);
            }
            // Syndromes are recomputed on the corrected data, so a wrong correction still reports
            // failure instead of true.
            GenericGFPoly correctedPoly = new GenericGFPoly(field, received, false);
            bool errorLeft = false;
            for (int index = 0; index < twoS; ++index)
            {
                if (correctedPoly.evaluateAt(field.exp(index + field.GeneratorBase)) != 0)
                    errorLeft = true;
            }
            return !errorLeft;

        }

        /// <summary>
        /// Works on a copy of the syndrome coefficients, because Decode still needs the original
        /// syndromePoly for the error evaluator.
        /// </summary>
        internal GenericGFPoly calculateForneySyndromes(GenericGFPoly syndromes, int[] positions, int messageLength)
        {
            int[] positionArray = new int[positions.Length];
            for (var index = 0; index < positions.Length; ++index)
                positionArray[index] = messageLength - 1 - positions[index];
            int length = syndromes.Coefficients.Length;
            var destinationArray = new int[syndromes.Coefficients.Length];
            Array.Copy(syndromes.Coefficients, 0, destinationArray, 0, syndromes.Coefficients.Length);
            GenericGFPoly forneySyndromes = new GenericGFPoly(field, destinationArray, false);
            // Each erasure reworks the coefficients in place, multiplying one by the erasure
            // location and adding its neighbour. Later erasures therefore act on the result of
            // earlier ones.
            for (int index = 0; index < positions.Length; ++index)
            {
                int erasureLocation = field.exp(positionArray[index]);
                for (int coefficientIndex = 0; coefficientIndex < forneySyndromes.Coefficients.Length - 1; ++coefficientIndex)
                    forneySyndromes.Coefficients[length - coefficientIndex - 1] = GenericGF.addOrSubtract(
                        field.multiply(forneySyndromes.getCoefficient(coefficientIndex), erasureLocation),
                        forneySyndromes.getCoefficient(coefficientIndex + 1));
            }
            return forneySyndromes;
        }

        internal GenericGFPoly runBerlekampMasseyAlgorithm(GenericGFPoly syndrome, int erasureCount)
        {
            GenericGFPoly errorLocator = new GenericGFPoly(field, new int[] { 1 }, false);
            GenericGFPoly previousLocator = new GenericGFPoly(field, new int[] { 1 }, false);
            // Erasures already used up part of the syndromes, so only twoS minus the erasure count
            // steps remain. With 6 check symbols and 2 erasures, that leaves 4 steps.
            for (int step = 0; step < syndrome.Coefficients.Length - erasureCount; ++step)
            {
                // The discrepancy is the mismatch between the next syndrome and what the current
                // locator predicts. Field addition is XOR, hence ^=.
                int discrepancy = syndrome.getCoefficient(step);
                for (int term = 1; term < errorLocator.Coefficients.Length; ++term)
                    discrepancy ^= field.multiply(errorLocator.getCoefficient(term), syndrome.getCoefficient(step - term));
                // Appending a zero shifts the previous locator up one degree, which the update
                // needs at every step.
                List<int> shiftedCoefficients = new List<int>(previousLocator.Coefficients);
                shiftedCoefficients.Add(0);
                previousLocator = new GenericGFPoly(field, shiftedCoefficients.ToArray(), false);
                if (discrepancy != 0)
                {
                    // When the shifted previous locator is longer, the locator has to grow. The
                    // roles swap, and the old locator is scaled by the inverse discrepancy for
                    // later use.
                    if (previousLocator.Coefficients.Length > errorLocator.Coefficients.Length)
                    {
                        GenericGFPoly scaledPrevious = previousLocator.multiply(discrepancy);
                        previousLocator = errorLocator.multiply(field.inverse(discrepancy));
                        errorLocator = scaledPrevious;
                    }
                    errorLocator = errorLocator.addOrSubtract(previousLocator.multiply(discrepancy));
                }
            }
            // Leading zero coefficients are stripped so that Degree gives the real number of
            // errors found.
            List<int> locatorCoefficients = new List<int>(errorLocator.Coefficients);
            while (locatorCoefficients.Count > 0 && locatorCoefficients[0] == 0)
                locatorCoefficients.RemoveAt(0);
            errorLocator = new GenericGFPoly(field, locatorCoefficients.ToArray(), false);
            return errorLocator;
        }


        private GenericGFPoly findErrataLocator(int[] errorPositions)
        {
            GenericGFPoly errataLocator = new GenericGFPoly(this.field, new int[] { 1 }, false);
            // Multiplies one factor, 1 plus exp(position) times x, per error or erasure, so the
            // degree equals the number of errata.
            foreach (int errorPosition in errorPositions)
                errataLocator = errataLocator.multiply(new GenericGFPoly(this.field, new int[] { 1 }, false).addOrSubtract(
                    new GenericGFPoly(this.field, new int[] { this.field.exp(errorPosition), 0 }, false)));
            return errataLocator;
        }

        private GenericGFPoly findErrorEvaluator(GenericGFPoly syndrome, GenericGFPoly errataLocator)
        {
            // Only the trailing locator-length-minus-one coefficients of syndrome times locator
            // are kept. A locator of 3 coefficients keeps the last 2.
            int[] coefficients = syndrome.multiply(errataLocator).Coefficients;
            int[] destinationArray = new int[errataLocator.Coefficients.Length - 1];
            Array.Copy(coefficients, coefficients.Length - errataLocator.Coefficients.Length + 1, destinationArray, 0, destinationArray.Length);
            // A locator with one coefficient means no errata, so no evaluator exists and Decode
            // fails.
            if (destinationArray.Length == 0)
                return null;
            return new GenericGFPoly(this.field, destinationArray, false);
        }

        private int[] findErrorLocations(GenericGFPoly errorLocator)
        {
            int degree = errorLocator.Degree;
            // A degree-one locator has its one error location read directly from a coefficient
            // instead of searched for.
            if (degree == 1)
                return new int[] { errorLocator.getCoefficient(1) };
            int[] errorLocations = new int[degree];
            int rootCount = 0;
            // Tries each nonzero field element and stops once it has as many roots as the degree.
            // A root r means an error at location inverse(r).
            for (int index = 1; index < this.field.Size && rootCount < degree; ++index)
            {
                if (errorLocator.evaluateAt(index) == 0)
                {
                    errorLocations[rootCount] = this.field.inverse(index);
                    ++rootCount;
                }
            }
            // Fewer roots than the degree means more errors than the code can fix, so null makes
            // Decode return false.
            if (rootCount != degree)
                return null;
            return errorLocations;
        }

        private int[] findErrorMagnitudes(GenericGFPoly errorEvaluator, int[] errorLocations)
        {
            int length = errorLocations.Length;
            int[] errorMagnitudes = new int[length];
            // Forney's formula: evaluator at the inverse location, divided by the product of (1 +
            // X_j / X_i) over the other locations.
            for (int i = 0; i < length; ++i)
            {
                int locationInverse = this.field.inverse(errorLocations[i]);
                int denominator = 1;
                for (int j = 0; j < length; ++j)
                {
                    if (i != j)
                        denominator = this.field.multiply(denominator, GenericGF.addOrSubtract(1, this.field.multiply(errorLocations[j], locationInverse)));
                }
                // A zero denominator arises when two locations coincide, and it cannot be
                // inverted.
                if (denominator == 0)
                    return null;
                errorMagnitudes[i] = this.field.multiply(errorEvaluator.evaluateAt(locationInverse), this.field.inverse(denominator));
                // With a nonzero generator base the magnitude needs one more factor of the inverse
                // location.
                if (this.field.GeneratorBase != 0)
                    errorMagnitudes[i] = this.field.multiply(errorMagnitudes[i], locationInverse);
            }
            return errorMagnitudes;
        }
    }
}
