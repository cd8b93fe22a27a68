/*
 * Computes normalized correlation coefficients in two families that share one object's fields.
 * Built from a reference array, the object keeps that array with its mean removed, plus its sum of
 * squares. Each reference method correlates it with m samples of another signal: either the first
 * m items of a double array or a circular-buffer window ending at a read pointer, optionally also
 * against rotations of the reference. Built from a start and end index instead, it compares arrays
 * x and y over that inclusive range without removing means. There, a horizontal shift offsets the
 * index into y and a vertical shift is added to each y value; both are fields set for one call and
 * reset to zero afterwards. Two searches try shift pairs around zero through CorrelateInRange and
 * hand the chosen shifts back by ref.
 */
using System;

namespace LongChat
{
	public class CorrelationNew
	{
		/// <summary>
		/// First index of the inclusive range the x/y overloads read; must be non-negative and no
		/// more than end.
		/// </summary>
		private int start;

		/// <summary>
		/// Last index of that range, inclusive. Zero means the whole array: the x/y Correlate
		/// overloads then set it to x.Length - 1 and keep that value for later calls.
		/// </summary>
		private int end;
		
		/// <summary>
		/// Offset added to each x index when reading y, so a shift of 2 pairs x[i] with y[i+2].
		/// </summary>
		private int shiftHoriz;
		
		/// <summary>
		/// Constant added to each y value read by the x/y overloads.
		/// </summary>
		private int shiftVert;
		
		/// <summary>
		/// An |r| at or above this ends the best-shift search early.
		/// </summary>
		private const double nearlyOne = 0.99;
		
		/// <summary>
		/// Reference signal with its mean removed; null when built from start and end, so the
		/// reference methods then throw NullReferenceException.
		/// </summary>
		private double[] fixedArray;
		/// <summary>
		/// Sum of squares of fixedArray, the reference half of every denominator; zero for an empty
		/// reference, which makes each reference method return 0.
		/// </summary>
		private double d1;

		public int Start {
			get{ return start;}
			set{ start = value;
			}
		}
		
		public int End {
			get{ return end;
			}
			set{ end = value;
			}
		}
		
		/// <summary>
		/// Two passes: the first finds the mean, the second stores each value minus it and sums the
		/// squares into d1. For {1,2,3}: mean 2, fixedArray {-1,0,1}, d1 2.
		/// </summary>
		public CorrelationNew(double[] _fixedArray){
			double tmpAv = 0;
			fixedArray = new double[_fixedArray.Length];			
			for(int i=0;i<_fixedArray.Length;i++){
				tmpAv += _fixedArray[i];
			}
			tmpAv /= _fixedArray.Length;
			
			for(int i=0;i<fixedArray.Length;i++){
				fixedArray[i] = _fixedArray[i] - tmpAv;
				d1 += fixedArray[i]*fixedArray[i];
			}
			
			start = 0;
			end = 0;
			shiftHoriz = 0;
			shiftVert = 0;			
		}
		
		
		/// <summary>
		/// Pearson coefficient between the reference and y[0..m-1], with m the reference length; y
		/// needs at least m items and the rest are ignored. top/sqrt(d1*bot) lies in [-1,1]; a zero
		/// numerator or a flat window returns 0 rather than dividing by zero.
		/// </summary>
		public double Correlate(double[] y ) {
			double ret,top, bot;
		const int i0 = 0;
		int i1 = fixedArray.Length;

		top = bot = 0;
		double ym = 0;
		for(int i=i0;i<i1;i++){
		    ym += y[i];
		}
		ym /= fixedArray.Length;
		double yTmp = 0;
		for(int i=i0;i<i1;i++){
			yTmp = y[i]-ym;
		    top += fixedArray[i]*yTmp;
		    bot += yTmp*yTmp;
		}

		double temp = d1*bot;
		if (top == 0 || temp == 0)
		    ret = 0;
		else {
		    temp = Math.Sqrt(temp);
		    ret = (top/temp);
		}

		return (ret);
		}
		
		/// <summary>
		/// Same coefficient over a circular buffer: the m samples ending at _readPointer,
		/// inclusive, wrapping past the end of y.
		/// </summary>
		public double CorrelateDouble(double[] y, int _readPointer) {
		
		double ret,top, bot;
		int m = fixedArray.Length;
		int yLen = y.Length;

		top = bot = 0;
		double ym = 0;
		
		// Adding yLen keeps the dividend non-negative when _readPointer ≥ 0 and m ≤ yLen. With
		// yLen 10, m 4 and _readPointer 2 it gives 9, so the window is y[9], y[0], y[1], y[2].
		int yIndex = (_readPointer-m+1+yLen)%yLen;
	
		for(int i=0;i<m;i++){
			ym += y[yIndex];
			yIndex = ((++yIndex)%yLen);
		}
		ym /= fixedArray.Length;
		double yTmp = 0;
		yIndex = (_readPointer-m+1+yLen)%yLen;
		for(int i=0;i<m;i++){
			yTmp = y[yIndex]-ym;

		    top += fixedArray[i]*yTmp;
		    bot += yTmp*yTmp;
			yIndex = ((++yIndex)%yLen);

		}

		double temp = d1*bot;
		if (top == 0 || temp == 0)
		    ret = 0;
		else {
		    temp = Math.Sqrt(temp);
		    ret = (top/temp);
		}

		return (ret);
		}
		
		
		/// <summary>
		/// Returns _divider coefficients: entry d uses the same window with the reference rotated
		/// left by d*subLen samples. Rotation keeps the reference's zero mean and its d1, so ym and
		/// bot are computed once and only top is redone per rotation.
		/// </summary>
		public double[] CorrelateMultiSymbolOptimized(short[] y, int _readPointer, int _divider) {
		
		double ret,top, bot;
		int m = fixedArray.Length;
		int yLen = y.Length;

		top = bot = 0;
		double ym = 0;
		// Integer division: m 10 and _divider 4 give subLen 2 and offsets 0, 2, 4, 6. A _divider
		// of 0 throws DivideByZeroException.
		int subLen = fixedArray.Length/_divider;
		double[] retArray= new double[_divider];
		
		int yIndex = (_readPointer-m+1+yLen)%yLen;
	
		for(int i=0;i<m;i++){
			ym += y[yIndex];
			yIndex++;
			if(yIndex>=yLen) yIndex-=yLen;
		}
		ym /= fixedArray.Length;
		yIndex = (_readPointer-m+1+yLen)%yLen;
		for(int i=0;i<m;i++){
			bot += (y[yIndex]-ym)*(y[yIndex]-ym);
			yIndex ++; 
			if(yIndex>=yLen) yIndex-=yLen;
		}
		
		int subOffset = 0;
		int subIndex = 0;
		for(int d = 0;d<_divider;d++){
			top = 0;
			subOffset = d*subLen;
			// One subtraction stands in for the modulo; it suffices while the sum is below 2*yLen,
			// which holds under the same preconditions as the first window start.
			yIndex = (_readPointer-m+1 + yLen);
			if(yIndex>=yLen){
				yIndex-=yLen;
			}
			for(int i=0;i<m;i++){	
				// subOffset is at most m - subLen, so one wrap suffices; m 8, _divider 4 and d 1
				// read fixedArray[2..7], then [0] and [1].
				subIndex = (i+subOffset);
				if(subIndex>=m){
					subIndex -= m;
				}
				
				top += fixedArray[subIndex]* (y[yIndex]-ym);

				yIndex++;if(yIndex>=yLen) yIndex-=yLen;
			}
			
			double temp = d1*bot;
			if (top == 0 || temp == 0)
				ret = 0;
			else {
				temp = Math.Sqrt(temp);
				ret = (top/temp);
			}
			retArray[d] = ret;
		}
		return (retArray);
		}
		
		/// <summary>
		/// Gives the same result as CorrelateShort, gathering both sums in one pass and wrapping by
		/// subtraction instead of modulo.
		/// </summary>
		public double CorrelateMonoSymbolOptimized(short[] y, int _readPointer) {
		
		double ret,top, bot;
		int m = fixedArray.Length;
		int yLen = y.Length;

		top = bot = 0;
		double ym = 0;
		double yTmp = 0;
		
		int yIndex = (_readPointer-m+1+yLen)%yLen;
	
		for(int i=0;i<m;i++){
			ym += y[yIndex];
			yIndex++;
			if(yIndex>=yLen) yIndex-=yLen;
		}
		ym /= fixedArray.Length;
		yIndex = (_readPointer-m+1+yLen)%yLen;
		for(int i=0;i<m;i++){
			yTmp = y[yIndex]-ym;
			bot += yTmp*yTmp;
				
			top += fixedArray[i]* yTmp;
			yIndex ++; 
			if(yIndex>=yLen) yIndex-=yLen;
		}

		
		double temp = d1*bot;
		if (top == 0 || temp == 0)
			ret = 0;
		else {
			temp = Math.Sqrt(temp);
			ret = (top/temp);
		}

		return (ret);
		}
		
		
		/// <summary>
		/// Gives the same results as CorrelateMultiSymbolOptimized, using modulo for both wraps and
		/// recomputing bot, which is equal for every d, inside each rotation.
		/// </summary>
		public double[] CorrelateMultiSymbol(short[] y, int _readPointer, int _divider) {
		
		double ret,top, bot;
		int m = fixedArray.Length;
		int yLen = y.Length;

		top = bot = 0;
		double ym = 0;
		int subLen = fixedArray.Length/_divider;
		double[] retArray= new double[_divider];
		
		int yIndex = (_readPointer-m+1+yLen)%yLen;
	
		for(int i=0;i<m;i++){
			ym += y[yIndex];
			yIndex = ((++yIndex)%yLen);
		}
		ym /= fixedArray.Length;
		double yTmp = 0;
		
		int subOffset = 0;
		for(int d = 0;d<_divider;d++){
			top = bot = 0;
			subOffset = d*subLen;
			yIndex = (_readPointer-m+1+yLen)%yLen;
			for(int i=0;i<m;i++){				
				yTmp = y[yIndex]-ym;

				top += fixedArray[(i+subOffset)%m]* yTmp;
				bot += yTmp*yTmp;
				yIndex = ((++yIndex)%yLen);
			}
			
			double temp = d1*bot;
			if (top == 0 || temp == 0)
				ret = 0;
			else {
				temp = Math.Sqrt(temp);
				ret = (top/temp);
			}
			retArray[d] = ret;
		}
		return (retArray);
		}
		
		/// <summary>
		/// CorrelateDouble for short samples; each short is widened to double as it enters the
		/// sums.
		/// </summary>
		public double CorrelateShort(short[] y, int _readPointer) {
		double ret,top, bot;
		int m = fixedArray.Length;
		int yLen = y.Length;

		top = bot = 0;
		double ym = 0;
		
		int yIndex = (_readPointer-m+1+yLen)%yLen;
		
		for(int i=0;i<m;i++){
			ym += y[yIndex];
			yIndex = ((++yIndex)%yLen);
		}
		ym /= fixedArray.Length;
		double yTmp = 0;
		yIndex = (_readPointer-m+1+yLen)%yLen;
		for(int i=0;i<m;i++){
			yTmp = y[yIndex]-ym;
		    top += fixedArray[i]*yTmp;
		    bot += yTmp*yTmp;
			yIndex = ((++yIndex)%yLen);
		}

		double temp = d1*bot;
		if (top == 0 || temp == 0)
		    ret = 0;
		else {
		    temp = Math.Sqrt(temp);
		    ret = (top/temp);
		}

		return (ret);
		}		
		
		/// <summary>
		/// Leaves y's mean in: it sums y and y² raw, so it matches CorrelateShort only when the
		/// window already averages zero. The reference side is still centered.
		/// </summary>
		public double CorrelateShortZM(short[] y, int _readPointer) {
		double ret,top, bot;
		int m = fixedArray.Length;
		int yLen = y.Length;

		top = bot = 0;
		
		int yIndex = (_readPointer-m+1+yLen)%yLen;
		for(int i=0;i<m;i++){
		    top += fixedArray[i]*y[yIndex];
		    // The short-by-short product is formed as int, at most 2^30, before it joins the
		    // double sum.
		    bot += y[yIndex]*y[yIndex];
			yIndex = ((++yIndex)%yLen);
		}

		double temp = d1*bot;
		if (top == 0 || temp == 0)
		    ret = 0;
		else {
		    temp = Math.Sqrt(temp);
		    ret = (top/temp);
		}

		return (ret);
		}		
		
		
		/// <summary>
		/// Private, so code outside this class can only catch it as Exception.
		/// </summary>
		private class CorrelationException:Exception
	    {
	        public CorrelationException(string e)
	            : base(e) { }
	    }
		
		
		/// <summary>
		/// Sets up the x/y overloads; fixedArray stays null. Throws for a negative start or start
		/// &gt; end; start = end = 0 passes and means the whole array.
		/// </summary>
		public CorrelationNew(int start, int end){
			this.start = start;
			this.end = end;
			if(!Verify()) throw new CorrelationException(" Invalid start-end indexes...");
		}
		
		bool Verify() 
		{
			if(start < 0 || start > end) return false;
			if(end < 0) return false;
			return true;
		}

		/// <summary>
		/// Checks the arrays and the range after the current horizontal shift, needing
		/// start+shiftHoriz ≥ 0 and end+shiftHoriz ≤ y.Length - 1.
		/// </summary>
		bool Verify2(int[] x, int[] y) 
		{
			if(x.Length == 0 || y.Length == 0) return false;
			if(x.Length != y.Length) return false;
			if(start > y.Length || end > y.Length) return false;
			if(start+shiftHoriz < 0 || end+shiftHoriz >= y.Length) return false;
			return true;
		}
		
		public double Correlate(double[] x, double[] y, int shiftHoriz)
		{
			this.shiftHoriz = shiftHoriz;
			double result = Correlate(x,y);
			this.shiftHoriz = 0;
			return result;
		}

		/// <summary>
		/// Uncentered coefficient sum/sqrt(sx*sy): my stays 0, so sy is the plain sum of squares of
		/// the shifted y values. No range checks run here; indexes outside x or y throw
		/// IndexOutOfRangeException.
		/// </summary>
		public double Correlate(double[] x, double[] y) 
		{			
			if(end == 0) end = x.Length - 1;
			
			double sum = 0.0, my = 0.0, sx = 0.0, sy = 0.0;

			for(int i=start;i<=end;i++) {
				sum += x[i]*(y[i+shiftHoriz]+shiftVert);
				sx += x[i]*x[i];
				sy += ((y[i+shiftHoriz]+shiftVert)-my)*((y[i+shiftHoriz]+shiftVert)-my);
			}

			double r = 0;

			// Two all-zero windows count as identical, giving 1; exactly one all-zero window gives
			// 0.
			if(sx == 0.0 && sy == 0.0) {
				r = 1.0;
			} else if((sx == 0.0 && sy != 0.0) || (sx != 0.0 && sy == 0.0) ) {
				r = 0.0;
			} else {
				// sum/sx times sum/sy equals sum²/(sx*sy); the square root drops the sign,
				// restored below. For x {1,2} and y {2,4}: sum 10, sx 5, sy 20, r = 2*0.5 = 1.
				r = sum / (double)sx; 
				r *= sum / (double)sy;							
				r = Math.Sqrt(r);
				
				if(sum < 0.0) r = -r;
			}

			return r;
		}
		
		public double Correlate(int[] x, int[] y) 
		{
			if(end == 0) end = x.Length - 1;
			
			// Verify runs on the possibly updated end; either failing check throws
			// CorrelationException.
			if(!Verify() || !Verify2(x,y)) throw new CorrelationException(" Conflict in correlation parameters... ");

			// Each int product is formed in long, and each sum is divided by sx and sy separately
			// in double, so sx*sy is never formed in long.
			long sum = 0, my = 0, sx = 0, sy = 0;

			for(int i=start;i<=end;i++) {
				sum += (long)x[i]*(long)(y[i+shiftHoriz]+shiftVert);
				sx += (long)x[i]*(long)x[i];
				sy += (long)(((y[i+shiftHoriz]+shiftVert)-my)*((y[i+shiftHoriz]+shiftVert)-my));
			}

			double r = 0;

			if(sx == 0 && sy == 0) {
				r = 1.0;
			} else if(sx == 0 || sy == 0) {
				r = 0.0;
			} else {
				r = (double)sum / sx; 
				r *= (double)sum / sy;							
				r = Math.Sqrt(r);
				
				if(sum < 0) r = -r;
			}

			return r;
		}

		public double Correlate(int[] x, int[] y, int shiftHoriz, int shiftVert)
		{
			this.shiftHoriz = shiftHoriz;
			this.shiftVert = shiftVert;
			double result = Correlate(x,y);
			this.shiftHoriz = 0;
			this.shiftVert = 0;
			return result;
		}

		public double Correlate(int [] x, int [] y, ref int shiftHoriz, ref int shiftVert)
		{
			// Searches shifts from 0 up to the magnitudes passed in, returning at the first |r| of
			// at least 0.99; otherwise the last-best shifts and value are written back. A shift
			// that would move the window outside y is passed over.
			double currentCorrelation = 0.0,maxCorrelation = 0.0;
			int savedShiftVert = shiftVert;
			int savedShiftHoriz = shiftHoriz;
			
			// For each vertical magnitude i and horizontal magnitude j, tries (j,i), then, except
			// at (0,0), (-j,i), (-j,-i) and (j,-i); when i is 0 the last two repeat shifts already
			// tried. The (0,0) trial always seeds the best, as |r| ≥ 0, and ties go to the later
			// trial. Magnitudes 2 and 1 give up to 21 trials.
			for(int i=0;i<=Math.Abs(shiftVert);i++){
				for(int j=0;j<=Math.Abs(shiftHoriz);j++){
					currentCorrelation = CorrelateInRange(x,y,j,i);
					if(Math.Abs(currentCorrelation) >= nearlyOne) {
						shiftVert = i;
						shiftHoriz = j;
						return currentCorrelation;
					} else if(Math.Abs(currentCorrelation) >= Math.Abs(maxCorrelation)) {
						maxCorrelation = currentCorrelation;
						savedShiftVert = i;
						savedShiftHoriz = j;
					}

					if(i != 0 || j != 0) {
						currentCorrelation= CorrelateInRange(x,y,-j,i);		
						if(Math.Abs(currentCorrelation) >= nearlyOne) {
							shiftVert = i;
							shiftHoriz = -j;
							return currentCorrelation;
						} else if(Math.Abs(currentCorrelation) >= Math.Abs(maxCorrelation)) {
							maxCorrelation = currentCorrelation;
							savedShiftVert = i;
							savedShiftHoriz = -j;
						}
						currentCorrelation= CorrelateInRange(x,y,-j,-i);		
						if(Math.Abs(currentCorrelation) >= nearlyOne) {
							shiftVert = -i;
							shiftHoriz = -j;
							return currentCorrelation;
						} else if(Math.Abs(currentCorrelation) >= Math.Abs(maxCorrelation)) {
							maxCorrelation = currentCorrelation;
							savedShiftVert = -i;
							savedShiftHoriz = -j;
						}
						currentCorrelation= CorrelateInRange(x,y,j,-i);
						if(Math.Abs(currentCorrelation) >= nearlyOne) {
							shiftVert = -i;
							shiftHoriz = j;
							return currentCorrelation;
						} else if(Math.Abs(currentCorrelation) >= Math.Abs(maxCorrelation)) {
							maxCorrelation = currentCorrelation;
							savedShiftVert = -i;
							savedShiftHoriz = j;
						}
					}
				}
			}

			shiftHoriz = savedShiftHoriz;
			shiftVert = savedShiftVert;
			return maxCorrelation;
		}

		/// <summary>
		/// A search's step: a shift that would move the window outside y gives NaN, which no
		/// comparison in the searches takes. A zero horizontal shift always goes on to Correlate's
		/// checks.
		/// </summary>
		private double CorrelateInRange(int[] x, int[] y, int shiftHoriz, int shiftVert)
		{
			if(shiftHoriz != 0 && (start+shiftHoriz < 0 || end+shiftHoriz >= y.Length)) return double.NaN;
			return Correlate(x,y,shiftHoriz,shiftVert);
		}

		/// <summary>
		/// Uses the same trial order but stops at the first |r| ≥ threshold, writing the shifts and
		/// the signed r into the refs and returning true; otherwise it returns false with all three
		/// refs unchanged. A threshold of 0 or below always succeeds at (0,0).
		/// </summary>
		public bool Correlate(int [] x, int [] y, ref int shiftHoriz, ref int shiftVert, ref double threshold)
		{
			double currentCorrelation = 0.0;

			for(int i=0;i<=Math.Abs(shiftVert);i++){
				for(int j=0;j<=Math.Abs(shiftHoriz);j++){
					currentCorrelation = CorrelateInRange(x,y,j,i);
					if(Math.Abs(currentCorrelation) >= threshold) {
						shiftHoriz = j;
						shiftVert = i;
						threshold = currentCorrelation;
						return true;
					}

					if(i != 0 || j != 0) {
						currentCorrelation= CorrelateInRange(x,y,-j,i);		
						if(Math.Abs(currentCorrelation) >= threshold) {
							shiftHoriz = -j;
							shiftVert = i;
							threshold = currentCorrelation;
							return true;
						}
						currentCorrelation= CorrelateInRange(x,y,-j,-i);		
						if(Math.Abs(currentCorrelation) >= threshold) {
							shiftHoriz = -j;
							shiftVert = -i;
							threshold = currentCorrelation;
							return true;
						}
						currentCorrelation= CorrelateInRange(x,y,j,-i);
						if(Math.Abs(currentCorrelation) >= threshold) {
							shiftHoriz = j;
							shiftVert = -i;
							threshold = currentCorrelation;
							return true;
						}
					}
				}
			}
			return false;
		}
		
	}

}
