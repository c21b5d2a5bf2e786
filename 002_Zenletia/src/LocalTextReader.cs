/*
 * Loads a text asset from Resources under Data by file name, returning its text, or null after
 * logging.
 */
using UnityEngine;

public class LocalTextReader
{
    public static string GetString(string fileName)
    {
        TextAsset t = (TextAsset)UnityEngine.Resources.Load("Data/" + fileName, typeof(TextAsset));
        if (null == t)
        {
            Zentazo.Logger.Log("not found error 404" + "Data/" + fileName);
            return null;
        }

        return t.text;
    }
}
