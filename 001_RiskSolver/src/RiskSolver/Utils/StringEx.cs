/*
 * Checks and parses integer and decimal text with fixed en-US rules, returning false or a caller
 * default instead of throwing.
 */
using System;
using System.Globalization;

namespace RiskSolver.Utils {
	class StringEx{
		public StringEx(){
		
		}
		/// <summary>
		/// Parses under the integer style (optional sign and surrounding whitespace) and reports
		/// only whether that worked. Null, empty or non-numeric text gives false.
		/// </summary>
		public static bool IsInteger(string str){
			try{
				CultureInfo usa = new CultureInfo("en-US");
				Double.Parse(str, NumberStyles.Integer,usa);
				
				return true;
			}catch(Exception){
				return false;
			}
		}
		public static bool TryParseInt(string str, out int i){
			i=0;
			if(IsInteger(str)){
				// Parses again as an int under the current culture; digits beyond the int range
				// pass the check above and give false here.
				return int.TryParse(str, out i);
			}
			return false;
		}
		public static int TryParseInt(string str, int defaultValue){
			int i;
			if(TryParseInt(str, out i)){
				return i;
			}
			return defaultValue;
		}
		public static bool IsFloat(string str){
			try{
				CultureInfo usa = new CultureInfo("en-US");
				Double.Parse(str, NumberStyles.Float,usa);
				return true;
			}catch(Exception){
				return false;
			}
		}
		public static bool TryParseFloat(string str, out double f){
			f=0;
			if(IsFloat(str)){
				f = double.Parse(str, NumberStyles.Float, new CultureInfo("en-US"));
				return true;
			}
			return false;
		}
		public static double TryParseFloat(string str, double defaultValue){
			if(IsFloat(str)){
				return double.Parse(str, NumberStyles.Float, new CultureInfo("en-US"));
			}
			return defaultValue;
		}
	}
}
