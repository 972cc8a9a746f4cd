/*
 * Stores string preferences in PlayerPrefs when running in the editor and in the browser's
 * localStorage otherwise, and keeps every value in an in-memory cache. Init asks for each
 * BrowserPref value. The editor answers at once, while the browser page answers later through
 * SendMessage calls to OnStringFound or OnStringNotFound on an object named BrowserBasedPrefs.
 * Once the cache holds one entry per enum value, the completed callback gets true; if that has not
 * happened three seconds after Init, Update gives it false instead. Reads and writes assert that
 * one of these has happened.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BrowserBasedPrefs : MonoBehaviour
{
    private const float INIT_TIMEOUT = 3.0f;

    private bool _hasInited;

    private float _initStartTime;

    private readonly object _cacheLock = new object();
    private readonly Dictionary<BrowserPref, string> _cache = new Dictionary<BrowserPref, string>();

    private Action<bool> _completed;

    public BrowserBasedPrefs()
    {
    }

    public void Init(Action<bool> completed)
    {
        Assert.Test(_hasInited == false, "!_hasInited");

        _hasInited = true;
        _completed = completed;

        foreach (BrowserPref pref in Enum.GetValues(typeof(BrowserPref)))
            LoadPrefFromBrowser(pref);

        _initStartTime = Time.time;
    }

    public bool IsReady()
    {
        // Also true after a timeout, because both the timeout path and the success path null
        // _completed.
        return _hasInited && _completed == null;
    }

    [JetBrains.Annotations.UsedImplicitlyAttribute]
    private void Update()
    {
        if (!_hasInited) return;
        if (_completed == null)
        {
            // Either completion path leaves nothing to watch, so the component stops getting
            // Update calls.
            enabled = false;
            return; // Already done?
        }

        // Timeout
        if (Time.time > _initStartTime + INIT_TIMEOUT)
        {
            // The callback is taken and nulled before it runs, so it fires only once; later
            // browser answers still fill the cache, but CheckForCompleted then returns early.
            Action<bool> local = _completed;
            _completed = null;

            Assert.Test(local != null, "completed != null");
            local(false);

            enabled = false;
        }
    }

    public string GetString(BrowserPref pref)
    {
        Assert.Test(_hasInited && _completed == null, "_hasInited && _completed == null");

        lock (_cacheLock)
        {
            if (_cache.ContainsKey(pref))
            {
                return _cache[pref];
            }
        }

        return null;
    }

    public void SetString(BrowserPref pref, string val)
    {
        Assert.Test(_hasInited && _completed == null, "_hasInited && _completed == null");

        SavePrefToBrowser(pref, val);

        lock (_cacheLock)
        {
            _cache[pref] = val;
        }
    }

    public int GetInt(BrowserPref pref, int def)
    {
        // Returns def when the pref has no stored value.
        int val = def;

        string s = GetString(pref);
        if (s == null)
            return val;

        int.TryParse(s, out val);
        return val;
    }

    public void SetInt(BrowserPref pref, int val)
    {
        SetString(pref, val.ToString());
    }

    public bool GetBool(BrowserPref pref, bool def)
    {
        bool val = def;

        string s = GetString(pref);
        if (s == null)
            return val;

        bool.TryParse(s, out val);
        return val;
    }

    public void SetBool(BrowserPref pref, bool val)
    {
        SetString(pref, val.ToString());
    }

    public void SavePrefToBrowser(BrowserPref pref, string val)
    {
        string keyString = pref.ToString();

        if (val == null)
            val = string.Empty;

        if (Application.isEditor)
        {
            PlayerPrefs.SetString(keyString, val);
        }
        else
        {
            // Values are escaped because they are pasted into JavaScript string literals;
            // backslashes go first so the ones added later are not doubled again, e.g. a"b becomes
            // a\"b.
            string escapedVal = EscapeJsString(val);

            string jsCode = string.Empty;
            jsCode += "var key = \"" + keyString + "\";";
            jsCode += "var val = \"" + escapedVal + "\";";
            jsCode += "if(typeof(Storage) !== \"undefined\")";
            jsCode += "{";
            jsCode += string.Format("localStorage.{0} = \"{1}\";", keyString, escapedVal);
            jsCode += "}";
            jsCode += "else";
            jsCode += "{";
            jsCode += "}";
            Application.ExternalEval(jsCode);
        }
    }

    private static string EscapeJsString(string val)
    {
        return val.Replace("\\", "\\\\")
                  .Replace("\"", "\\\"")
                  .Replace("'", "\\'")
                  .Replace("\r", "\\r")
                  .Replace("\n", "\\n")
                  .Replace("\u2028", "\\u2028")
                  .Replace("\u2029", "\\u2029");
    }

    private void LoadPrefFromBrowser(BrowserPref pref)
    {
        string keyString = pref.ToString();

        if (Application.isEditor)
        {
            if (PlayerPrefs.HasKey(keyString))
            {
                lock (_cacheLock)
                {
                    _cache[pref] = PlayerPrefs.GetString(keyString);
                }
            }
            else
            {
                lock (_cacheLock)
                {
                    // Missing keys are cached as null so they still count toward completion, and
                    // GetString returns null for them.
                    _cache[pref] = null;
                }
            }

            // In the editor each load finishes synchronously, so loading the last pref fires the
            // callback with true inside Init.
            CheckForCompleted();
        }
        else
        {
            string jsCode = string.Empty;

            jsCode += "var key = \"" + keyString + "\";";

            jsCode += "if(typeof(Storage) !== \"undefined\")";
            jsCode += "{";
            // The key goes into the JavaScript as a bare property name, which works because enum
            // names are valid identifiers.
            jsCode += "   var value = localStorage." + keyString + ";";

            jsCode += "   if (GetUnity() != null)";
            jsCode += "   {";
            jsCode += "       if (value == null)";
            jsCode += "       {";
            jsCode += "           GetUnity().SendMessage(\"BrowserBasedPrefs\", \"OnStringNotFound\", key)";
            jsCode += "       } else {";
            jsCode += "           var result = key + '|' + value;";
            jsCode += "           GetUnity().SendMessage(\"BrowserBasedPrefs\", \"OnStringFound\", result)";
            jsCode += "       }";
            jsCode += "   }";
            jsCode += "   else";
            jsCode += "   {";
            jsCode += "       GetUnity().SendMessage(\"BrowserBasedPrefs\", \"OnStringNotFound\", key)";
            jsCode += "   }";
            jsCode += "}";
            jsCode += "else";
            jsCode += "{";
            jsCode += "       GetUnity().SendMessage(\"BrowserBasedPrefs\", \"OnStringNotFound\", key)";
            jsCode += "}";

            Application.ExternalEval(jsCode);
        }
    }

    private void CheckForCompleted()
    {
        lock (_cacheLock)
        {
            // Are we complete?
            if (_cache.Count == Enum.GetValues(typeof(BrowserPref)).Length)
            {
                Action<bool> local = _completed;
                if (local == null) return;
                _completed = null;

                Assert.Test(local != null, "completed != null");
                local(true);
            }
        }
    }

    public void OnStringFound(string keyAndValue)
    {
        // Splitting into at most two parts keeps any '|' inside the value, e.g. Key|a|b gives key
        // Key and value a|b.
        string[] strings = keyAndValue.Split(new[] { '|' }, 2);
        Assert.Test(strings.Length == 2, "strings.Length == 2");

        string key = strings[0];
        string val = strings[1];

        // Enum.Parse throws if the page sends a name that is not a BrowserPref member.
        BrowserPref pref = (BrowserPref) Enum.Parse(typeof(BrowserPref), key);

        lock (_cacheLock)
        {
            _cache[pref] = val;
        }

        CheckForCompleted();
    }

    public void OnStringNotFound(string key)
    {
        BrowserPref pref = (BrowserPref)Enum.Parse(typeof(BrowserPref), key);

        lock (_cacheLock)
        {
            _cache[pref] = null;
        }

        CheckForCompleted();
    }
}
