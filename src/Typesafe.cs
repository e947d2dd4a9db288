/*
 * Static helpers for null and bindability checks, casts, cloning, enum parsing and index bounds.
 * The Sample overload of ThrowForNull checks X and Y and returns p as given; ThrowForNotBindable
 * also throws ArgumentException when IsBindable is false.
 */
using System;
using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Library;
using Agilent.B1500.Test.Methods.TracerTest.ServiceInterface;

namespace Agilent.B1500.Test.Methods.TracerTest.TelbeTo
{
  internal static class Typesafe
  {
    // クラス：null通過型キャスト
    public static T Cast<T>(T x)
    {
      // Returns x unchanged; only the static type is fixed to T, so null passes through.
      return x;
    }

    // クラス：nullチェック
    public static T ThrowForNull<T>(this T x)
    {
      // When T is a non-nullable value type, x == null is false and nothing is thrown.
      if (x == null) throw new ArgumentNullException();
      return x;
    }

    // クラス：nullチェック
    public static Sample<T, T> ThrowForNull<T>(Sample<T, T> p)
    {
      ThrowForNull(p.X);
      ThrowForNull(p.Y);
      return p;
    }

    // クラス：nullチェック(shallow)
    public static T ThrowForNotBindable<T>(T x) where T : ModuleBinding
    {
      if (!ThrowForNull(x).IsBindable) throw new ArgumentException();
      return x;
    }

    // クラス：クローン
    public static T Clone<T>(this T x) where T : ICloneable
    {
      return (T)x.Clone();
    }

    // 列挙値：ケースインセンシティブを前提とした文字列のパース
    public static void ParseAsCaseInsensitiveEnum<T>(string value, ref T x)
    {
      x = (T)Enum.Parse(typeof(T), value, true);
    }

    // 列挙値：ケースセンシティブを前提とした文字列のパース
    public static void ParseAsCaseSensitiveEnum<T>(string value, ref T x)
    {
      x = (T)Enum.Parse(typeof(T), value, false);
    }

    // 列挙値メンバーの列挙(大文字保証)
    public static DescriptorSet EnumerateEnumInUppercase<T>(T x)
    {
      // ECL: Enum.GetValues Method
      //   http://msdn.microsoft.com/ja-jp/library/system.enum.getvalues.aspx
      T[] names = (T[])Enum.GetValues(typeof(T));

      DescriptorSet en = new DescriptorSet();

      // x is never read; only T selects the enum, and names are added in Enum.GetValues order.
      for (int i = 0; i < names.Length; i++)
      {
        en.Add(new Descriptor(names[i].ToString().ToUpper()));
      }

      return en;
    }

    public static bool Indexable<T>(int index, IList<T> list)
    {
      // A null list yields false before Count is read; index 3 on a 3-item list fails index <
      // Count.
      return
        list != null &&
        index < list.Count && // 要素が足りている  
        0 <= index;           // 負の値ではない
    }
  }
}
