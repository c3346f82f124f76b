using System;
using System.IO;
using UnityEngine;


/// <summary> Makes screenshot and writes it in png file </summary>
public class BattleScreenshot
{
    protected BattleScreenshotBehaviour m_behaviour;

    /// <summary> Initialize element </summary>
    public BattleScreenshot(Game game, GameObject cameraGameObject, FastTexture texFrame, 
                            FastTexture texGameLogo, FastTexture texQRcode, AngelFont fontSmall)
    {
        Camera mainCamera = cameraGameObject.GetComponent<Camera>();
        // Needs a scene object named "GUI Camera" with a Camera component, or this constructor
        // throws.
        Camera guiCamera  = GameObject.Find("GUI Camera").GetComponent<Camera>();

        // Adds the behaviour to the camera object, since the coroutine needs a MonoBehaviour to
        // run on. Each BattleScreenshot adds another component.
        m_behaviour = cameraGameObject.AddComponent<BattleScreenshotBehaviour>();
        m_behaviour.Setup(game, mainCamera, guiCamera, texFrame, texGameLogo, texQRcode, fontSmall);
    } // end BattleScreenshot()


    /// <summary> Do we building screenshot at the moment? </summary>
    public bool IsBuildingScreenshot()
    {
        return m_behaviour.IsBuildingScreenshot();
    } // end IsBuildingScreenshot()


    /// <summary> Begin screenshot routime, that after ending stores the screenshot as PNG bytes </summary>
    public void StartScreenshotCapturing()
    {
        m_behaviour.StartScreenshotCapturing();
    } // end StartScreenshotCapturing()


    /// <summary> Do we have screenshot? </summary>
    public bool HaveScreenshot()
    {
        return m_behaviour.HaveScreenshot();
    } // end HaveScreenshot()


    /// <summary> Get byte array with screenshot in PNG format </summary>
    public byte[] GetScreenshotPNG()
    {
        return m_behaviour.GetScreenshotPNG();
    } // end GetScreenshotPNG()
    

    /// <summary> Write screenshot into a gallery picture file </summary>
    public void WriteScreenshotToFile(byte[] screenshotPNG)
    {
        // Needs a scene object named "Game" carrying a Game component.
        GameObject gameObject = GameObject.Find("Game");
        Game game = gameObject.GetComponent<Game>();
        string engTitle = game.SharedState.Texts.GetText("BattleTowers");

        // Write whole array to file
        string fileName = engTitle + " " + DateTime.Now.ToString("yyyy.MM.dd HH-mm-ss") + ".png";
        string fullFilePath = Game.AndroidWrappers.CallFn_getGaleryPictureFileFullPath(engTitle, fileName);
        File.WriteAllBytes(fullFilePath, screenshotPNG);

        // Force gallery scanning, after saving the image
        Game.AndroidWrappers.CallFn_onForceScanGaleryPicture(fullFilePath);
    } // end WriteScreenshotToFile()
} // end BattleScreenshot
