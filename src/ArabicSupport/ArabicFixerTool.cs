using System.Text;

namespace ArabicSupport
{
	/// <summary>
	/// Shapes one line of Arabic text into presentation forms and puts it into visual order.
	/// </summary>
	public class ArabicFixerTool
	{
		public static bool showTashkeel;
		public static bool useHinduNumbers;
		public static bool combineTashkeel;

		// Presentation forms per letter from U+0621 to U+064A: 1 hamza, 2 right-joining,
		// 4 dual-joining, 0 none. Forms-B holds them in this order from U+FE80.
		const string Forms = "122224242444442222444444440000004444444224";
		const string Alefs = "\u0622\u0623\u0625\u0627";

		static bool IsMark(char c)
		{
			return c >= '\u064B' && c <= '\u0652' || c == '\u0670' || c >= '\uFC5E' && c <= '\uFC63';
		}

		/// <summary>
		/// Number of forms of a letter; tatweel counts as dual-joining.
		/// </summary>
		static int Kind(char c)
		{
			return c == '\u0640' ? 4 : c >= '\u0621' && c <= '\u064A' ? Forms[c - 0x621] - '0' : 0;
		}

		static bool IsLtr(char c)
		{
			return c < '\u0590' ? char.IsLetterOrDigit(c) : c >= '\u0660' && c <= '\u0669';
		}

		/// <summary>
		/// The nearest character before (d = -1) or after (d = 1) position i that is not tashkeel.
		/// </summary>
		static char Near(string s, int i, int d)
		{
			do i += d; while (i >= 0 && i < s.Length && IsMark(s[i]));
			return i >= 0 && i < s.Length ? s[i] : '\0';
		}

		public static string FixLine(string line)
		{
			bool arabic = false;
			foreach (char c in line)
				arabic |= c >= '\u0621' && c <= '\u064A';
			if (!arabic)
				return line;

			// Shape in reading order.
			StringBuilder s = new StringBuilder();
			for (int i = 0; i < line.Length; i++)
			{
				char c = line[i], p = Near(line, i, -1), n = Near(line, i, 1);
				int k = Kind(c), a = Alefs.IndexOf(n), before = k > 1 && Kind(p) == 4 ? 1 : 0;
				if (IsMark(c))
				{
					if (!showTashkeel)
						continue;
					int v = combineTashkeel && c == '\u0651' && i + 1 < line.Length ? "\u064C\u064D\u064E\u064F\u0650\u0670".IndexOf(line[i + 1]) : -1;
					if (v >= 0)
					{
						c = (char)(0xFC5E + v);
						i++;
					}
					s.Append(c);
				}
				else if (p == '\u0644' && Alefs.IndexOf(c) >= 0)
					continue; // already part of the lam-alef ligature
				else if (c == '\u0644' && a >= 0)
					s.Append((char)(0xFEF5 + 2 * a + before));
				else if (k > 0 && c != '\u0640')
				{
					int b = 0xFE80;
					for (int j = 0; j < c - 0x621; j++)
						b += Forms[j] - '0';
					s.Append((char)(b + before + (k == 4 && Kind(n) > 1 ? 2 : 0)));
				}
				else
					s.Append(useHinduNumbers && c >= '0' && c <= '9' ? (char)(c + 0x630) : c);
			}

			// Reverse, keeping runs of Latin words and digits, and each letter with its tashkeel.
			StringBuilder r = new StringBuilder();
			for (int i = s.Length - 1; i >= 0; i--)
			{
				int j = i;
				if (IsLtr(s[i]))
				{
					while (j > 0 && (IsLtr(s[j - 1]) || s[j - 1] == ' '))
						j--;
					while (s[j] == ' ')
						j++;
				}
				else
					while (j > 0 && IsMark(s[j]))
						j--;
				r.Append(s.ToString(j, i - j + 1));
				i = j;
			}
			return r.ToString();
		}
	}
}
