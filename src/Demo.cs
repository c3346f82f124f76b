/*
 * Runs an integrity check through GameProtect and quits the application when the check reports the
 * build as fake.
 */
using System.Collections.Generic;
using System.Collections;
using System.Security.Cryptography;
using UnityEngine;
using xmLibrary;


public class Demo : MonoBehaviour
{

    public GUIText antiTip;

    protected string mDesKey = "YOUR_DES_KEY"; //秘钥
    protected string mAppId = "YOUR_APP_ID";//appid
    protected string mVersion = "2.61";//版本号

    private Hashtable checkResultJsonObj;
    /// <summary>
    /// Starts true, so the build counts as fake until CheckData stores a result.
    /// </summary>
    bool isFake = true;

    private void Start()
    {
        Debug.Log(Application.dataPath);

        // Start runs SetClassMd5 before any check reads GetClassesMD5Sb.
        GameProtect.instance.SetClassMd5();
    }


    /// <summary>
    /// Waits half a second before checking.
    /// </summary>
    IEnumerator PreCheck()
    {
        yield return new WaitForSeconds(0.5f);
        CheckData();
    }

    private void CheckData()
    {
        string signatureMd5 = GameProtect.instance.GetSignatureMD5();
        string classesMd5 = GameProtect.instance.GetClassesMD5Sb();
        string nativeLibs = GameProtect.instance.GetNativeLibsSb();

        // Passes the app ID, the version and the three digests read above to the local
        // verification.
        isFake=GameProtect.instance.ToCheckVerificationLocal(mAppId, mVersion,
            signatureMd5, classesMd5, nativeLibs);
        if (isFake)
        {
            Debug.Log("true");
        }
        else
        {
            Debug.Log("false");
        }
        if (isFake)
        {
            Debug.LogError("Fake1");

            StartCoroutine(qiuts());
        }
    }

    /// <summary>
    /// Waits one second before quitting, so the error log line is emitted first.
    /// </summary>
    private IEnumerator qiuts()
    {
        yield return new WaitForSeconds(1);
        Application.Quit();
    }
}
