/*
 * Coroutine that fetches a URL with Unity's WWW, then passes the response text to completed.
 */
using System;
using System.Collections;
using UnityEngine;

public class Web
{
    public Web()
        : base()
    {
    }

    public IEnumerator Get(string url, Action<string> completed)
    {
        var www = new WWW(url);

        yield return www;

        completed(www.text);
    }
}
