/*
 * Drives a rigidbody agent on a platform course from either the keyboard or one-word commands
 * received on a local TCP port, and reports state and reward back over the same connection. A
 * background thread accepts clients and turns each command into a trigger flag. Update, on the
 * main thread, advances the flagged action while the agent stands on something and casts a 4x4 ray
 * fan to fill distances. Every 1.5 seconds CheckSomething sends a JSON object with a binary state
 * and a reward. Tilting, touching floor or Finish, and timeouts all respawn the agent through
 * Restart.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;


public class player : MonoBehaviour
{
    // THREADS

    public Task tasks = null;
    /// <summary>
    /// Counts command messages handled by the worker tasks; it is incremented under the static
    /// semaphore, which every player instance shares.
    /// </summary>
    public int n_task =0;
    // TASKS
    private static SemaphoreSlim semaphore = new SemaphoreSlim(1);

    // args

    public float inclinationX = 90f;
    public float inclinationY = 90f;
    public float m_Thrust = 20f;
    public float forwardDistance = 1f;
    public float rotationAngule = 90f;
    public float rotationSpeed = 0.01f;
    private float learp_mov=0;    
    /// <summary>
    /// Platform number to respawn on; values up to 23 are looked up by the tag "plat" plus the
    /// number, and larger values reuse respawn_position.
    /// </summary>
    public int respawn=0;    
    bool action = false;
    private int[] objects = new int[15];
    public int rays_x = 4;
    public int rays_y = 4;
    /// <summary>
    /// One slot per ray of the grid cast in Update, holding "1" for a hit and "0" for a miss.
    /// </summary>
    public string[] distances = new string[16];
    public int raycast_distance = 20;
    public bool fullscreen = true;
    private Vector3 start_rotation = new Vector3(0,0,0);
    private Vector3 obj_rotation = new Vector3(0,0,0);
    
    private Vector3 jump_dir = new Vector3(0,1,0);

    private Vector3 jump_dir_break = new Vector3(1,0,0);
    public Vector3 respawn_position = new Vector3(0,0,0);
    private float speed = 2f; // Speed of forward movement
    private float duration = 1f;

    public Transform objective;
    public Transform start;

    private bool need_response = false;

    // TRIGGERS

    public bool jump_trigger = false;
    private bool left_trigger = false;
    private bool right_trigger = false;
    private bool foward_trigger = false;

    
    private float elapsedTime = 0f;

    public float ray_reward_factor = 0.1f;
    public float location_reward_factor = 1f;


    /// <summary>
    /// Counts CheckSomething ticks; at 1.5 s per tick and the default 120, a restart comes on the
    /// 121st tick, about 181.5 seconds of game time after the last reset.
    /// </summary>
    public int restart_counter = 0;
    public int restart_timer = 120;
    private bool you_died=false;
    private Rigidbody m_Rigidbody;
    private System.Random rnd = new System.Random();  

    private bool first_jump=true;

    private float jump_time_duration = 0.5f; // Adjust the duration as needed.

    public int port;

    private int ray_reward = 0;

    private float platf = 0;

    private int chance = 0;

    private float jump_start_time;
    private float jump_timer;
    /// <summary>
    /// Set on reaching Finish; the next report sends reward 300 and clears it.
    /// </summary>
    private bool ended;
    // COM
    
    private TcpListener tcpListener;
    private Thread tcpListenerThread;
    private TcpClient connectedTcpClient;
        
    // Start is called before the first frame update
    void Start()
    {
        objective = GameObject.Find("objective").transform;;
        start = GameObject.Find("start").transform;

        // A background thread, so a blocked Accept or Read doesn't keep the process alive on quit.
        tcpListenerThread = new Thread (new ThreadStart(ListenForIncommingRequests));
        tcpListenerThread.IsBackground = true;
        tcpListenerThread.Start();
        m_Rigidbody = GetComponent<Rigidbody>();
        // Reports start 1.5 s after Start and repeat every 1.5 s of scaled time.
        InvokeRepeating("CheckSomething",1.5f, 1.5f);
        
        
    }

    void Jump(){
        if(first_jump){
            // Generate a random number between 1 and 100
            chance = rnd.Next(1, 101);

            // Check if the random number is less than 10
            if (chance < 10 && GetPlataform(false)!="0")
            {
                // rnd.Next(1, 101) yields 1 to 100, so chance < 10 holds for 9 of the 100 values.
                // That gives a 9% chance of pushing up and to the left instead of up and forward,
                // and only while standing on a platform whose id isn't "0".
                m_Rigidbody.AddForce((jump_dir  - transform.right ) * m_Thrust);
            }else{
                m_Rigidbody.AddForce((jump_dir  + transform.forward ) * m_Thrust);
            }

            

            first_jump=false;
            jump_trigger = true;
            // The timer starts at one frame's length, so the check below counts only time added by
            // later calls; Update calls Jump only while grounded, so airborne frames add nothing.
            jump_start_time = Time.deltaTime;
            jump_timer = jump_start_time;

        }else{
            jump_timer +=  Time.deltaTime;
            if (jump_timer - jump_start_time >= jump_time_duration)
  {                     
                Ray ray = new Ray(transform.position, Vector3.down *1);
                Debug.DrawRay(transform.position, Vector3.down*1, Color.red);
                RaycastHit hit;
                
                // Landing is detected by a one-unit downward ray; until it hits, jump_trigger
                // stays set and Update keeps sending control here.
                if (Physics.Raycast(ray, out hit,1))
                { 
                    jump_trigger = false;
                    first_jump = true;
                }
            }

        }





        
    }

/// <summary>
/// Three phases keyed on learp_mov. At 0 it fixes a target yaw rotationAngule degrees left and
/// raises left_trigger; below 1 it eases toward that target; at 1 or more it resets and clears the
/// flag. RotateRight mirrors this.
/// </summary>
void RotateLeft()
    {
        if(learp_mov ==0){
            obj_rotation = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y - rotationAngule, transform.rotation.eulerAngles.z);
            learp_mov = 0.01f;
            left_trigger = true;
            right_trigger = false;
            foward_trigger = false;
        }else if(learp_mov < 1){
            // The factor learp_mov*rotationSpeed*timeScale grows as the turn goes on; with the
            // defaults at learp_mov 0.5 and timeScale 1, each frame closes 0.5% of the remaining
            // angle. learp_mov advances by scaled frame time, so the turn ends after about one
            // second.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(obj_rotation), learp_mov*rotationSpeed*Time.timeScale);
            learp_mov += Time.deltaTime;
        }else{
            learp_mov = 0;
            left_trigger = false;
        }
            
        
    }

    void RotateRight()
    {
        if(learp_mov ==0){
            obj_rotation = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + rotationAngule, transform.rotation.eulerAngles.z);
            learp_mov = 0.01f;
            left_trigger = false;
            right_trigger = true;
            foward_trigger = false;
        }else if(learp_mov < 1){
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(obj_rotation), learp_mov*rotationSpeed*Time.timeScale);
            learp_mov += Time.deltaTime;
        }else{
            learp_mov = 0;
            right_trigger = false;
        }
            
    }


    

    // Update is called once per frame
    void Update()
    {

        // eulerAngles.x lies in 0 to 360, so the range 30 to 330 means tipped more than 30 degrees
        // either way; this counts as a death and respawns the agent.
        if(transform.eulerAngles.x>30 &&transform.eulerAngles.x<330){
            Restart(true);
            restart_counter = 0;
            need_response = false;
        }



        if(Input.GetKeyUp("1"))
        { 
            Time.timeScale ++; 
        } 
  
        // Stops at zero; once the game is paused at 0, only key 1 raises the scale again.
        if(Input.GetKeyUp("2")&& Time.timeScale!=0)
        { 
            Time.timeScale --; 
        } 

        if(Input.GetKeyDown(KeyCode.Escape))
        { 
            Application.Quit();
        } 


        // Keys 3 to 7 choose exclusive fullscreen at the current resolution, or windowed 960x540,
        // 854x480, 640x360 or 426x240, all at 60 Hz.
        if(Input.GetKeyDown(KeyCode.Alpha3))
        {
              Resolution r = Screen.currentResolution;
    FullScreenMode mode = FullScreenMode.ExclusiveFullScreen;
    Screen.fullScreenMode = mode;
    Screen.SetResolution(r.width, r.height, mode, 60);
        }else if(Input.GetKeyDown(KeyCode.Alpha4)){
            Screen.SetResolution(960, 540, false, 60);
        }else if(Input.GetKeyDown(KeyCode.Alpha5)){
            Screen.SetResolution(854, 480, false, 60);
        }else if(Input.GetKeyDown(KeyCode.Alpha6)){
            Screen.SetResolution(640, 360, false, 60);
        }else if(Input.GetKeyDown(KeyCode.Alpha7)){
            Screen.SetResolution(426, 240, false, 60);
        }
            
        
        // Actions start or continue only while a one-unit downward ray hits something. The else-if
        // chain gives priority to left, then right, forward and jump, and the trigger flags keep a
        // started action running on later frames.
        Ray ray = new Ray(transform.position, Vector3.down *1);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit,1))
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) || left_trigger)
            {
                RotateLeft();
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow) || right_trigger)
            {

                RotateRight();
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow) || foward_trigger)
            {
                // Set here so a key press starts the march that FowardMarch then keeps going until
                // its duration ends.
                foward_trigger = true;
                
                FowardMarch();

            }
            else if (Input.GetKeyDown(KeyCode.Space)||jump_trigger)
            {
                Jump();
            }

        }

        

        

        platf =0;
        
        for (int i = 0; i < rays_y; i++)
        {
            // Row pitch steps 15 degrees from inclinationX; with the default 90 the rows use 90,
            // 105, 120 and 135 degrees, giving vertical components 1, 0.97, 0.87 and 0.71.
            float y_angule = 15 * i +inclinationX;
            float angleInRadians = Mathf.Deg2Rad * y_angule;  
                for (int j = 0; j < rays_x; j++)
                {
                    
                        // Column heading steps 15 degrees from the agent's yaw plus inclinationY,
                        // so with yaw 0 and the default 90 the first column points along world +x.
                        float x_angule = 15*j +transform.rotation.eulerAngles.y + inclinationY;
                        float angleInRadians2 = Mathf.Deg2Rad * x_angule;                        

                        // Not unit length; Ray normalises its direction, so only the ratio of the
                        // components matters.
                        Vector3 forward = new Vector3(Mathf.Sin(angleInRadians2), Mathf.Sin(angleInRadians),Mathf.Cos(angleInRadians2) );

                        
                        
                        Ray forwardRay = new Ray(transform.position, forward );

                        Debug.DrawRay(transform.position, forward*raycast_distance, Color.red);
                        RaycastHit hit2;


                        if (Physics.Raycast(forwardRay, out hit2, raycast_distance, 3))
                        {
                            string objectTag = hit2.collider.tag;
                            
                            platf += ray_reward_factor;
                                Debug.DrawRay(transform.position, forward*raycast_distance, Color.green);
                                
                                // Index j + i*rays_y; with the 4x4 default this runs from 0 to 15
                                // and fills the array exactly.
                                distances[j+i*rays_y] = "1";

                            
                            
                        }else{
                            distances[j+i*rays_y] = "0";
                        }

                    



                }

        }


    }


    /// <summary>
    /// Builds the state as 5 bits of platform id followed by 2 bits of heading; on "plat6" facing
    /// yaw 100 that is "00110" + "01" = "0011001".
    /// </summary>
    string GetStateBinary(string binary){     
        

        string state="";
        
        // A missing or non-numeric id becomes 0; PadLeft only widens, so ids above 31 give more
        // than 5 bits.
        state+=Convert.ToString(int.TryParse(GetPlataform(false), out int id) ? id : 0,2).PadLeft(5, '0');


        float yRotation = transform.eulerAngles.y;
        // Yaw bins: above 345 or up to 45 is "00", 45 to 135 is "01", 135 to 225 is "10" and 225
        // to 345 is "11", so every value from 0 to 360 falls in exactly one bin.
        if (yRotation > (360-15) || yRotation <=(0+45))
        {
            state+="00";
        }else if (yRotation > 45 && yRotation <=(90+45))
        {
            state+="01";

        }
        else if (yRotation > 90+45 && yRotation <=(180+45))
        {
            state+="10";
        }
        else if (yRotation > 180+45 && yRotation <= (360-15))
        {
            state+="11";

        }
        
                
        return state;
    }

	/// <summary>
	/// Runs every 1.5 s. It first advances the restart timeout, then, when first_jump is set, sends
	/// one report such as {"estado":"0b0011001","recompensa":8}.
	/// </summary>
	void CheckSomething(){

        restart_counter +=1;
        if(restart_counter > restart_timer)
        {
            Restart(true);
            restart_counter = 0;
        }
        
        if(jump_trigger==false || left_trigger == false || right_trigger == false || foward_trigger ==false){

            if(first_jump){
                      string cords = Vector3.Distance(transform.position, start.transform.position).ToString("F0");
                        string distancia = string.Join("", distances);
                        
                        
                        string state = GetStateBinary(distancia);

                        string reward = GetReward().ToString("F0");
                        // ended is cleared once its 300 has been computed, so only one report
                        // carries the finish reward.
                        if (reward =="300"){
                            ended = false;
                        }

                        string response = "{";
                        response += "\"estado\":"+ "\"0b" + state+"\""+",";
                        response += "\"recompensa\":"+reward;
                        response += "}";
                        

                        // Sends to the client the listener thread last accepted; nothing is sent
                        // before the first connection.
                        SendMessage(response);
                        need_response = false;
            }

        }
    }

    /// <summary>
    /// Touching a "floor"-tagged object respawns the agent as a death; touching "Finish" respawns
    /// it without the penalty and marks the episode ended.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {

        if (collision.gameObject.tag == "floor")
        {                        
            Restart(true);
            restart_counter = 0;
            need_response=false;
        }

        if (collision.gameObject.tag == "Finish")
        {                        
            Restart(false);
            restart_counter = 0;
            need_response=false;
            this.ended = true;
        }
    }

     void Restart(bool die){

        // Uses the first object carrying the tag and places the agent one unit above it.
        if(respawn<=23){
                GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("plat"+respawn);

                respawn_position = gameObjects[0].transform.position+new Vector3(0,1,0);
            }
            //Changes to the system
        transform.position = respawn_position;
        you_died = die; 
        transform.rotation = start.rotation;
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
        obj_rotation = new Vector3(0,0,0);
        
     }


    /// <summary>
    /// Casts a one-unit ray straight down. With points true it returns the score of the platform
    /// below, or "1" in the air; with false it returns the tag minus its first four characters, or
    /// "" in the air.
    /// </summary>
    public string GetPlataform(bool points){
            Ray ray = new Ray(transform.position, Vector3.down *0.1f);
            
            RaycastHit hit;
            string Platform_ID="";
            if(points){

                if (Physics.Raycast(ray, out hit,1))
                { 
                    // Get the tag of the hit object
                    string objectTag = hit.collider.tag;

                    Platform_ID =GetPlataformPoints(objectTag);

            }else{
                Platform_ID = "1";
            }

            }
            else{
                if (Physics.Raycast(ray, out hit,1))
                { 
                    // Get the tag of the hit object
                    string objectTag = hit.collider.tag;
                    // Substring(4) turns "plat12" into "12"; the tag must be at least four
                    // characters long.
                    Platform_ID =objectTag.Substring(4);
                    
                }
            }
            return Platform_ID;
       }



     /// <summary>
     /// Maps platform tags to score strings; several pairs share a score (plat2 and plat17 both
     /// give 12), and any other tag, including Untagged, gives 21.
     /// </summary>
     string GetPlataformPoints(string tag){

        string point = "";
        
        switch (tag) {
            case "plat0":
                point = "14";
                break;
            case "plat1":
                point = "13";
                break;
            case "plat2":
                point = "12";
                break;
            case "plat17":
                point = "12";
                break;
            case "plat3":
                point = "11";
                break;
            case "plat4":
                point = "10";
                break;
            case "plat14":
                point = "10";
                break;
            case "plat5":
                point = "9";
                break;
            case "plat6":
                point = "8";
                break;
            case "plat15":
                point = "8";
                break;
            case "plat7":
                point = "7";
                break;
            case "plat18":
                point = "7";
                break;
            case "plat8":
                point = "6";
                break;
            case "plat16":
                point = "6";
                break;
            case "plat9":
                point = "5";
                break;
            case "plat19":
                point = "5";
                break;
            case "plat10":
                point = "4";
                break;
            case "plat20":
                point = "4";
                break;
            case "plat11":
                point = "3";
                break;
            case "plat21":
                point = "3";
                break;
            case "plat12":
                point = "2";
                break;
            case "plat22":
                point = "2";
                break;
            case "plat13":
                point = "1";
                break;
            case "plat23":
                point = "1";
                break;
            default:
                point = "21";
                break;
            }
        return point;

     }

     /// <summary>
     /// A death reports -100 once and clears the flag, and a finished episode reports 300.
     /// Otherwise it reports the platform score times location_reward_factor, so plat6 gives 8 * 1
     /// = 8.
     /// </summary>
     float GetReward(){

        if(you_died){
            you_died = false;
            return -100f;
        }else{
            if(ended)
                return 300f;
            return (location_reward_factor*Convert.ToInt32(GetPlataform(true)));
        }



        


     }

    /// <summary>
    /// Runs only while foward_trigger is set: it cancels the turn flags, moves speed units per
    /// second along local forward and clears the flag after duration seconds, which is 2 units per
    /// march with the defaults.
    /// </summary>
    void FowardMarch()
    {
        // Move the object forward along its local forward direction

        if(foward_trigger == true) {


            left_trigger = false;
            right_trigger = false;
            elapsedTime += Time.deltaTime;
            transform.Translate(Vector3.forward * speed * Time.deltaTime);
            if(elapsedTime >= duration){
                
                foward_trigger = false;
                elapsedTime = 0;
                
                
            }
        }


        
    }


    // COM Function


    public void ListenForIncommingRequests () {
		try 
        {            
            // Create listener on localhost at the configured port. 			
            tcpListener = new TcpListener( IPAddress.Parse("127.0.0.1"), port);
            tcpListener.Start();              
            Debug.Log("Server is listening"); 
            Byte[] bytes  = new Byte[1024];
						
            while (true)
            {
                try {
                // The client is kept in a field so SendMessage on the main thread can write to it.
                using (connectedTcpClient = tcpListener.AcceptTcpClient())
                {
                    using (NetworkStream stream = connectedTcpClient.GetStream()) {
                        int length;
                        // Read incomming stream into byte arrary. 						
                        while ((length = stream.Read(bytes, 0, bytes.Length)) != 0) {
                            // Copied because bytes is reused by the next Read while the task may
                            // still be running.
                            var incommingData = new byte[length]; 
                            Array.Copy(bytes, 0, incommingData, 0, length);
                            Debug.Log("Aqui");
                            

                            // Each read becomes a task, and the static semaphore runs them one at
                            // a time; the flags set here are read by Update on the main thread.
                            tasks = Task.Run(() =>
                            {
                                Debug.Log("Foi");
                                semaphore.Wait();
                                try{

                                    string clientMessage = Encoding.ASCII.GetString(incommingData);
                                    // A read must hold exactly one command word; anything else,
                                    // including two commands arriving in one read, closes the
                                    // client.
                                    switch (clientMessage) {
                                        case "jump":
                                            jump_trigger = true;
                                            break;

                                        case "left":
                                            left_trigger = true;
                                            break;

                                        case "right":
                                            right_trigger = true;
                                            break;

                                        case "foward":
                                            foward_trigger = true;
                                            break;

                                        default:
                                            connectedTcpClient.Close();
                                            Debug.Log("FECHADO");
                                            break;
                                                                    
                                        }
                                    need_response = true;

                                }finally {
                                    n_task +=1;
                                    semaphore.Release();
                                }
                                return;
                            });
                            
                        }
                    }
                }
                } catch (System.IO.IOException) {} catch (ObjectDisposedException) {}
            }  
        }
		catch (SocketException socketException) 
        {
			Debug.Log("SocketException " + socketException);
		}     
	}

    /// <summary>
    /// Writes the ASCII bytes of msg with no delimiter or length prefix.
    /// </summary>
    public void SendMessage(string msg)
	{
		        
        if (connectedTcpClient == null) {             
			return;
		}
		
		try {
			NetworkStream stream = connectedTcpClient.GetStream();
			if (stream.CanWrite) {
                Debug.Log(msg);
                byte[] serverMessageAsByteArray = Encoding.ASCII.GetBytes(msg);
                // Write byte array to socketConnection stream.                 
                stream.Write(serverMessageAsByteArray, 0,serverMessageAsByteArray.Length); 				
			}
		}catch (SocketException socketException) {
			Debug.Log("Socket exception: " + socketException);
		}
	}  
     
}
