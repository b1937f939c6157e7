/*
 * Holds one int, one float and one long, each kept beside a SHA1 checksum of the value wrapped in
 * a date prefix and a time suffix taken when the instance is built. Setters store the value and
 * recompute its checksum; getters rehash the stored value and hand it back only when the hash
 * matches, otherwise zero. Every constructor assigns all three properties through their setters,
 * so each checksum is filled before the first read.
 */
using System;
using UnityEngine;

public class DataType
{
    private int _int;
    private float _float;
    private long _long;

    private String __PREFIX__ = string.Empty;
    private String __SUFFIX__ = string.Empty;
    private String _int_checksum = string.Empty;
    private String _float_checksum = string.Empty;
    private String _long_checksum = string.Empty;

    public DataType()
    {
        // Prefix and suffix are fixed for the instance's lifetime, so a checksum only matches
        // hashes computed by this same instance.
        __PREFIX__ = DateTime.Now.ToString("yyyy:MM:dd");
        __SUFFIX__ = DateTime.Now.ToString("HH:mm:ss.fff");
        INT = 0;
        FLOAT = 0.0f;
        LONG = 0;
    }

    public DataType(int n)
    {
        __PREFIX__ = DateTime.Now.ToString("yyyy:MM:dd");
        __SUFFIX__ = DateTime.Now.ToString("HH:mm:ss.fff");
        INT = n;
        FLOAT = 0.0f;
        LONG = 0;
    }

    public DataType(float n)
    {
        __PREFIX__ = DateTime.Now.ToString("yyyy:MM:dd");
        __SUFFIX__ = DateTime.Now.ToString("HH:mm:ss.fff");
        INT = 0;
        FLOAT = n;
        LONG = 0;
    }

    public DataType(long n)
    {
        __PREFIX__ = DateTime.Now.ToString("yyyy:MM:dd");
        __SUFFIX__ = DateTime.Now.ToString("HH:mm:ss.fff");
        INT = 0;
        FLOAT = 0.0f;
        LONG = n;
    }

    public int INT
    {
        get
        {
            // A field changed without going through the setter no longer matches its checksum, and
            // the getter then returns 0 instead of the stored value.
            string _hash = Crypt.SHA1_HASH(__PREFIX__ + _int.ToString() + __SUFFIX__);
            if (_hash.Equals(_int_checksum))
            {
                return _int;
            }
            else
            {
                return 0;
            }
        }
        set
        {
            _int = value;
            this._int_checksum = Crypt.SHA1_HASH(__PREFIX__ + _int.ToString() + __SUFFIX__);
        }
    }

    public float FLOAT
    {
        get
        {
            // ToString follows the current culture, so the same culture must be in effect when the
            // value is set and when it is read for the hashes to agree.
            string _hash = Crypt.SHA1_HASH(__PREFIX__ + _float.ToString() + __SUFFIX__);
            if (_hash.Equals(_float_checksum))
            {
                return _float;
            }
            else
            {
                return 0.0f;
            }
        }
        set
        {
            _float = value;
            this._float_checksum = Crypt.SHA1_HASH(__PREFIX__ + _float.ToString() + __SUFFIX__);
        }
    }

    public long LONG
    {
        get
        {
            string _hash = Crypt.SHA1_HASH(__PREFIX__ + _long.ToString() + __SUFFIX__);
            if (_hash.Equals(_long_checksum))
            {
                return _long;
            }
            else
            {
                return 0;
            }
        }
        set
        {
            _long = value;
            this._long_checksum = Crypt.SHA1_HASH(__PREFIX__ + _long.ToString() + __SUFFIX__);
        }
    }

    void ExitApp()
    {
        Extern.GoTitleScene();
    }
}
