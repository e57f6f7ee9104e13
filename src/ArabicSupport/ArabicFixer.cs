using UnityEngine;

namespace ArabicSupport
{
	/// <summary>
	/// This class will allow you to:
	/// 1- Reforms an Arabic string so it can
	/// be drawn correctly by Unity GUI and GUI Text classes.
	/// 
	/// 2- Moving multi lines Arabic text to the left side!
	/// 
	/// This class assumes the string passed is in crrect reading order.
	/// The correct usage is 
	/// Unity GUI Text element.text = ArabicFixer(ArabicString);
	/// </summary>
	public class ArabicFixer
	{
	
		/// <summary>
		/// Defaults: tashkeel hidden, Hindu numerals used.
		/// </summary>
		static public string Fix(string str)
		{
			return Fix(str, false, true);	
		}
		
		/// <summary>
		/// Fix the text and flip it if it rtl var is false.
		/// </summary>
		/// <param name="str"></param>
		/// <param name="rtl"> rtl true if the text shouldn't be flipped</param>
		/// <returns></returns>
		static public string Fix(string str, bool rtl)
		{
			// With rtl true the whole string is shaped without splitting it into words.
			if (rtl) return Fix(str);
			
			string[] strs = str.Split(new char[]{' '});
			string line= string.Empty;
			string retStr = string.Empty;
			foreach (string s in strs)
			{
				// Case letters have a lowercase form and Arabic letters do not, so checking the
				// middle character marks a word as Latin. Latin words are kept as they are, while
				// runs of other words, and the empty words between spaces in a row, are shaped together.
				if (s.Length > 0 && char.IsLower(s.ToLower()[s.Length/2]))
				{
					line += Fix(retStr) + s + " ";
					retStr = string.Empty;
				}
				else
					retStr+= s + " ";
			}
			// A trailing run of Arabic words is shaped without an added space.
			if (retStr!=string.Empty)
				line+= Fix(retStr);
			return line;
		}
		
		static public string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			// These are static settings on ArabicFixerTool and remain in effect for later calls.
			ArabicFixerTool.showTashkeel = showTashkeel;
			ArabicFixerTool.useHinduNumbers = useHinduNumbers;
			
			// Bare line feeds are turned into the platform newline so the split below finds every
			// line; platform newlines already there are kept whole.
			if (str.Contains("\n"))
				str = str.Replace(System.Environment.NewLine, "\n").Replace("\n", System.Environment.NewLine);
			if (str.Contains(System.Environment.NewLine))
			{
				// Each line is shaped on its own and the lines are joined again in their original
				// order.
				string[] lines = str.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.None);
				if (lines.Length == 0)
					return ArabicFixerTool.FixLine(str);
				else if (lines.Length == 1)
					return ArabicFixerTool.FixLine(str);
				else
				{
					string retStr = ArabicFixerTool.FixLine(lines[0]);
					int i = 1;
					if (lines.Length > 1)
					for (; i < lines.Length; ++i)
					{
							retStr += System.Environment.NewLine + ArabicFixerTool.FixLine(lines[i]);
					}
                   
					return retStr;
				}
			}
			else
				return ArabicFixerTool.FixLine(str);
	
		}
		
		static public string Fix(string str, bool showTashkeel, bool combineTashkeel, bool useHinduNumbers)
		{	
			// combineTashkeel is static as well, and the other overloads do not reset it.
			ArabicFixerTool.combineTashkeel = combineTashkeel;
			return Fix(str, showTashkeel, useHinduNumbers);
		}

	}

}
