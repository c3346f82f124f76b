using UnityEngine;

public class JudgeWLAN : MonoBehaviour
{
    /// <summary>
    /// Static, so the last value set by any instance is shared by all readers until the process
    /// ends.
    /// </summary>
    public static bool isDianxin = false;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Any string other than "true" or "false" leaves the flag as it was, and the comparison is
    /// case-sensitive.
    /// </summary>
    public void OnJudge(string YesOrYes)
    {
        if (YesOrYes == "true")
        {
            isDianxin = true;
        }
        if (YesOrYes == "false")
        {
            isDianxin = false;
        }
    }
}
