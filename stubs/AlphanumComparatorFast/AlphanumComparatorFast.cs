// Stand-in for the AlphanumComparatorFast comparer: orders names so that runs of digits compare as numbers ("2" before "10").
using System;
using System.Collections;
using System.IO;

public class AlphanumComparatorFast : IComparer
{
    static string NameOf(object o)
    {
        // In this stub a FileSystemInfo compares by its Name and any other object by ToString; the
        // widely used AlphanumComparatorFast returns 0 for any argument that is not a string.
        var f = o as FileSystemInfo;
        return f != null ? f.Name : (o == null ? string.Empty : o.ToString());
    }

    static string Chunk(string s, ref int i)
    {
        int start = i;
        bool digit = char.IsDigit(s[i]);
        while (i < s.Length && char.IsDigit(s[i]) == digit) i++;
        return s.Substring(start, i - start);
    }

    public int Compare(object x, object y)
    {
        string a = NameOf(x), b = NameOf(y);
        int i = 0, j = 0;
        while (i < a.Length && j < b.Length)
        {
            string ca = Chunk(a, ref i), cb = Chunk(b, ref j);
            int r;
            if (char.IsDigit(ca[0]) && char.IsDigit(cb[0]))
            {
                string na = ca.TrimStart('0'), nb = cb.TrimStart('0');
                r = na.Length != nb.Length ? na.Length.CompareTo(nb.Length) : string.CompareOrdinal(na, nb);
            }
            else
            {
                r = string.Compare(ca, cb, StringComparison.OrdinalIgnoreCase);
            }
            if (r != 0) return r;
        }
        int rest = (a.Length - i).CompareTo(b.Length - j);
        return rest != 0 ? rest : string.CompareOrdinal(a, b);
    }
}
