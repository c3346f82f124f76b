using UnityEngine;
using System.Collections;

public class Logo: MonoBehaviour {
	public  Texture[] texs;         // publicly typed Textures.
    public GUITexture logo ;
	private float SCwidth;          // Screen width.
    private float SCheight;         // Screen height.
    private float LGwidth;          // Logo width.
    private float LGheight;         // Logo height.
    private float px;
    private float py;
    public  float f1;               // Fader
	private Color color = new Color(0.5f,0.5f,0.5f,0);
	private Color color2 = new Color(0.5f,0.5f,0.5f,1);

    void Awake() {
		logo.texture = texs[0];
		logo.color=new Color(1,1,1,0);
     	SCwidth = Screen.width;
        SCheight = Screen.height;
        float a = 0;
        // Aspect ratio keeps the logo unstretched: a 512x256 texture gives a = 2, so f1 = 0.5 on
        // an 800-wide screen makes it 400x200.
        a = (float)logo.texture.width/logo.texture.height; 
        LGwidth = f1 * SCwidth;
        LGheight = (LGwidth / a);
        px = LGwidth / 2;
        py = LGheight / 2;
        // Centred: on 800x480 that 400x200 inset starts at (200, 140).
        logo.pixelInset = new Rect(SCwidth/2 -px, SCheight/2 -py, LGwidth, LGheight);
        // Converts logo dimensions into % of Current screen resolution.
        // This way the logo stays aligned. Variable f1 gives the logo size
        // in % of screen.
    }

    IEnumerator Start() 
	{
		StartCoroutine(Fade(color,color2,0.007f));
		yield return new WaitForSeconds(3);		
		// A higher lerp fraction makes the fade-out quicker than the fade-in.
		StartCoroutine(Fade(color2,color,0.05f));
		yield return new WaitForSeconds(2);
        // Loads the scene at build index 1.
        Application.LoadLevel(1);
    }

	IEnumerator Fade(Color a, Color b, float speed) {
   		// Each fixed step moves a by the fraction speed toward b; the loop ends once they compare
   		// equal.
   		while (a != b){
      		yield return new WaitForFixedUpdate();
        	a = Color.Lerp(a, b, speed);
			logo.color = a;
		}
	}
}
