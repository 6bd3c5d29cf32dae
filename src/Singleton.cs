/*
 * Provides one shared instance per type, created by reflection, and StringUnit, which appends
 * values to one string as eleven-character zero-padded fields (room for any int and for floats
 * below 10 million) and reads them back through a cursor.
 * Values must be read back in the same order and with the same types they were written in, because
 * only fixed widths and length prefixes mark where fields begin.
 */
using System;
using UnityEngine;
/// <summary>
/// 单例实现，不带继承的功能
/// </summary>

public class Singleton<T> where T : class {
    //使用反射实例化泛型指定的类型（因为这不是一个继承mono）单例  
    private static readonly Type tp = typeof(T);
    static readonly T m_staticMe;

    #region 初始化实例
    static Singleton() {
        // Passing true lets Activator use a non-public parameterless constructor, so T can keep
        // its constructor private.
        m_staticMe = (T)Activator.CreateInstance(tp, true);
    }
    private Singleton() {

    }
    #endregion

    #region 返回静态实例
    /// <summary>
    /// Returns the same object on every call for a given T.
    /// </summary>
    public static T get() {
        return m_staticMe;
    }
    #endregion


}




public class StringUnit {
    string mInfo = "";
    int mCountLen = 11;

    /// <summary>
    /// Read cursor into mInfo; every Read advances it, and setting Content does not reset it.
    /// </summary>
    int index;
    #region 传值字符串
    public string Content {
        get {
            return mInfo;
        }

        set {
            mInfo = value;
        }
    }

    /// <summary>
    /// An eleven-character length field comes before the text so ReadString knows how many
    /// characters to take: "ab" appends "00000000002ab".
    /// </summary>
    public void Write(string _value) {
        mInfo = mInfo + GetString(_value.Length) + _value;
    }

    public void Write(int _value) {
        mInfo += GetString(_value);
    }

    public void Write(float _value) {
        mInfo += GetString(_value);
    }

    /// <summary>
    /// true is stored as 0 and false as 1; ReadBool maps 0 back to true.
    /// </summary>
    public void Write(bool _value) {
        if (_value) {
            Write(0);
        } else {
            Write(1);
        }
    }
    public void Write(Vector2 _value) {
        mInfo += this.GetString(_value.x);
        mInfo += this.GetString(_value.y);
    }

    public void Write(Vector3 _value) {
        mInfo += this.GetString(_value.x);
        mInfo += this.GetString(_value.y);
        mInfo += this.GetString(_value.z);
    }

    public void Write(Color _value) {

        mInfo += this.GetString(_value.a);
        mInfo += this.GetString(_value.r);
        mInfo += this.GetString(_value.g);
        mInfo += this.GetString(_value.b); ;
    }
    #endregion

    #region 获取数据
    public Color ReadColor() {


        Color c = new Color();
        c.a = ReadFloat();
        c.r = ReadFloat();
        c.g = ReadFloat();
        c.b = ReadFloat();


        return c;
    }
    public Vector3 ReadVector3() {
        Vector3 s = new Vector3();
        s.x = ReadFloat();
        s.y = ReadFloat();
        s.z = ReadFloat();

        return s;
    }

    public Vector2 ReadVector2() {
        Vector2 s = new Vector2();
        s.x = ReadFloat();
        s.y = ReadFloat();

        return s;
    }
    public string ReadString() {
        int len = this.ReadInt();
        string value = mInfo.Substring(index, len);
        index += len;

        return value;
    }
    public int ReadInt() {
        int value = int.Parse(this.ClearZeroLeft(mInfo.Substring(index, mCountLen)));
        index += mCountLen;
        return value;
    }
    public float ReadFloat() {
        float value = float.Parse(this.ClearZeroLeft(mInfo.Substring(index, mCountLen)));
        index += mCountLen;
        return value;
    }
    public bool ReadBool() {
        return ReadInt() == 0 ? true : false;
    }
    #endregion

    #region
    /// <summary>
    /// Strips leading zeros but keeps one zero before a decimal point: "000.50" counts three zeros,
    /// steps back one at the dot and gives "0.50", while "001.50" gives "1.50". An all-zero field
    /// comes back unchanged.
    /// </summary>
    string ClearZeroLeft(string _value) {
        int num = 0;
        for (int i = 0; i < _value.Length; i++) {
            if (_value[i].ToString() == "0") {
                num++;
                continue;
            } else if (_value[i].ToString() == ".") {
                num--;

            }
            return _value.Substring(num, (_value.Length - num));
        }
        return _value;
    }
    /// <summary>
    /// Left-pads with zeros to mCountLen characters, so 42 becomes "00000000042".
    /// </summary>
    string GetString(int _value) {
        int strLen = _value.ToString().Length;

        string strCo = "";
        for (int i = 0; i < mCountLen - strLen; i++) {
            strCo += "0";
        }

        return strCo + _value;
    }
    public string GetString(float _value) {
        // The F format gives two decimals, so 1.5 becomes "1.50" and then "00000001.50".
        string tempStr = string.Format("{0:F}", _value);
        string tempStrCo = "";
        int tempNum = tempStr.Length;
        for (int i = 0; i < mCountLen - tempNum; i++) {
            tempStrCo += "0";
        }

        return tempStrCo + tempStr;
    }
    #endregion


}
