/*
 * Draws a debug overlay for a spawned player agent and lets the user change its port and respawn
 * platform while the game runs. Start clones the player prefab at the start transform, keeps the
 * clone's player component and builds the 1x1 textures behind the box styles. OnGUI reads that
 * component every frame. When vision is on it paints the first nine ray results as a 3x3 grid and
 * shows the platform score. It always shows port and respawn fields whose values are written
 * straight back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class vison : MonoBehaviour
{
    /// <summary>
    /// Turns on the ray grid and the score label; the port and respawn controls are drawn either
    /// way.
    /// </summary>
    public bool vision = false;

    public Texture2D whiteTexture;
    public Texture2D blackTexture;
    public GUIStyle whiteBoxStyle;
    public GUIStyle blackBoxStyle;

    public GUIStyle labelStyle;
    public GUIStyle textFieldStyle;
    public GUIStyle buttonStyle;
    public GUIStyle buttonStyle2;
    public GUIStyle boxStyle;
    public GUIStyle info;


    

    private string text = "Hello World!";

    /// <summary>
    /// Component of the current clone, not of the prefab; it is replaced whenever the port button
    /// recreates the clone.
    /// </summary>
    private player PlayerScript;
    private GUIStyle style;

    public GameObject player_amg = null;
    public GameObject player_clone = null;
    public Transform start;



    // Start is called before the first frame update
    void Start()
    {

        // The clone, not the prefab, is the live agent; its own Start opens the socket on the port
        // the prefab carries at this moment.
        player_clone = Instantiate(player_amg, start.transform.position, start.transform.rotation);

 // Get the script component of the player object
        PlayerScript = player_clone.GetComponent<player>();

        // Create white texture
        whiteTexture = new Texture2D(1, 1);
        whiteTexture.SetPixel(0, 0, Color.white);
        whiteTexture.Apply();

        // Create black texture
        blackTexture = new Texture2D(1, 1);
        blackTexture.SetPixel(0, 0, Color.black);
        blackTexture.Apply();

        // Create GUIStyle for white boxes
        whiteBoxStyle = new GUIStyle();
        whiteBoxStyle.normal.background = whiteTexture;

        // Create GUIStyle for black boxes
        blackBoxStyle = new GUIStyle();
        blackBoxStyle.normal.background = blackTexture;

        // Set the text black
        style = new GUIStyle();
        style.normal.textColor = Color.black;

        // Create a custom GUIStyle
		labelStyle = new GUIStyle();
		labelStyle.normal.textColor = Color.red;

		textFieldStyle = new GUIStyle();
		textFieldStyle.normal.textColor = Color.red;

        buttonStyle = new GUIStyle();
		buttonStyle.normal.textColor = Color.white;

		buttonStyle2 = new GUIStyle();
		buttonStyle2.normal.textColor = Color.white;

        // Create a GUIStyle for the black box
        boxStyle = new GUIStyle();
        boxStyle.normal.background = new Texture2D(1, 1);
        boxStyle.normal.background.SetPixel(0, 0, Color.black);
        boxStyle.normal.background.Apply();

        


        
    }

    void OnGUI() {

       if(vision){

            string[] distance = PlayerScript.distances;
            text = PlayerScript.GetPlataform(true);

            // The grid starts at y 100 and each row moves up 25, so row 0 (entries 0 to 2) is
            // drawn lowest at y 100, row 1 at 75 and row 2 at 50.
            Rect rect = new Rect(Screen.width - 100, 100, 25, 25);
            bool isWhite = true;
            for (int y = 0; y <3; y++)
            {
                for (int x = 0; x < 3; x++)
                {

                    
                    // A "0" (ray missed) paints white and any other value black; entry x + 3*y
                    // covers indices 0 to 8 of the 16-slot array.
                    GUI.Box(rect, "", distance[x + 3*y]=="0" ? whiteBoxStyle : blackBoxStyle);
                    rect.x += 25;
                    isWhite = !isWhite;

                }
                rect.x = Screen.width - 100;
                rect.y -= 25;
                

            }

            GUI.Label(new Rect(Screen.width - 50, 0, 150, 50), text, style);
       }

        int localPort = PlayerScript.port;
        int local_respw = PlayerScript.respawn;

        GUI.contentColor = Color.red;
        GUI.Label(new Rect(10, 10, 100, 20), "Port:");
        GUI.Label(new Rect(300, 10, 100, 20), "Plat:");
        GUI.Label(new Rect(300, 30, 100, 20), "Rewar:");

        GUI.contentColor = Color.white;
        // TryParse leaves 0 on failure, so clearing the field sets the clone's port to 0 at once;
        // the listener keeps the port it bound until the button rebuilds the clone.
        int.TryParse(GUI.TextField(new Rect(55, 10, 50, 20), localPort.ToString()), out localPort);
        PlayerScript.port = localPort;
        // Black background drawn at the same position as the button so its white text shows.
        GUI.Box(new Rect(5, 40, 80, 20), "", boxStyle);
        GUI.TextField(new Rect(350, 10, 50, 20), PlayerScript.GetPlataform(false));
        GUI.TextField(new Rect(350, 30, 50, 20), "-"+PlayerScript.GetPlataform(true).ToString());

        if (GUI.Button(new Rect(5, 40, 50, 20), "Change port",buttonStyle))
        {
            
            // The port is set on the prefab before instantiation so the new clone's Start binds
            // its listener to it; the old clone is destroyed first.
            this.player_amg.GetComponent<player>().port = localPort;
            Debug.Log("Port changed to "+localPort.ToString());
            Destroy(player_clone);
            player_clone = Instantiate(player_amg, start.transform.position, start.transform.rotation);
            PlayerScript = player_clone.GetComponent<player>();

        }


        GUI.contentColor = Color.red;
        GUI.Label(new Rect(130, 10, 100, 20), "Respawn Plat:");


        GUI.contentColor = Color.white;

        int.TryParse(GUI.TextField(new Rect(230, 10, 50, 20), local_respw.ToString()), out local_respw);
        PlayerScript.respawn = local_respw;
        // Also written to the prefab so a clone rebuilt by the port button keeps the chosen
        // respawn platform.
        this.player_amg.GetComponent<player>().respawn = local_respw;
    }

}
