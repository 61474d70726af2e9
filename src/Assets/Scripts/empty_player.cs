/*
 * Holds the movement settings and per-frame action helpers of a rigidbody agent: a jump, a
 * backward push and two eased turns. Each helper advances its action by one step per call. It
 * keeps its progress in fields (first_jump, jump_timer, learp_mov and the trigger flags) between
 * calls. Its Start and Update bodies are empty, so the helpers run only when something else calls
 * them, and m_Rigidbody must be set before Jump or Jump_break.
 */
using System.Dynamic;
using System.Security.Cryptography;
using UnityEngine;
using System.Net.Sockets;

public class empty_player : MonoBehaviour
{

    // args

    public float inclinationX = 90f;
    public float inclinationY = 90f;
    public float m_Thrust = 20f;
    public float forwardDistance = 1f;
    public float rotationAngule = 90f;
    public float rotationSpeed = 0.01f;

    /// <summary>
    /// Progress of the current turn: 0 means idle, and values from 0.01 up to 1 mean a turn is
    /// running; both rotation methods share it.
    /// </summary>
    private float learp_mov=0;
    
    private int[] objects = new int[15];

    public int rays_x = 4;
    public int rays_y = 4;
    public string[] distances = new string[8];
    public int raycast_distance = 20;
    
    private Vector3 start_rotation = new Vector3(0,0,0);
    private Vector3 obj_rotation = new Vector3(0,0,0);
    
    private Vector3 jump_dir = new Vector3(0,1,0);

    private Vector3 jump_dir_break = new Vector3(0,-1,0);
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


    private int restart_counter = 0;
    public int restart_timer = 120;
    private bool you_died=false;
    private Rigidbody m_Rigidbody;

    private bool first_jump=true;

    private float jump_time_duration = 0.5f; // Adjust the duration as needed.

    public int port;

    private int ray_reward = 0;

    private float platf = 0;

    private float jump_start_time;
    private float jump_timer;

    // Start is called before the first frame update
    void Start()
    {


        
    }

    /// <summary>
    /// The first call pushes up and forward and sets jump_trigger. Later calls add frame time, and
    /// once at least jump_time_duration has built up, a one-unit downward ray that hits ground ends
    /// the jump and re-arms first_jump.
    /// </summary>
    void Jump(){
        if(first_jump){
            m_Rigidbody.AddForce((jump_dir  + transform.forward ) * m_Thrust);
            first_jump=false;
            jump_trigger = true;
            // The timer starts at one frame's length, so the difference checked below counts only
            // the time added by later calls.
            jump_start_time = Time.deltaTime;
            jump_timer = jump_start_time;

        }else{
            jump_timer +=  Time.deltaTime;
            if (jump_timer - jump_start_time >= jump_time_duration)
  {                     
                Ray ray = new Ray(transform.position, Vector3.down *1);
                Debug.DrawRay(transform.position, Vector3.down*1, Color.red);
                RaycastHit hit;
                
                if (Physics.Raycast(ray, out hit,1))
                { 
                    jump_trigger = false;
                    first_jump = true;
                }
            }

        }





        
    }
    /// <summary>
    /// Pushes up and backward along the facing, the opposite horizontal direction to Jump.
    /// </summary>
    void Jump_break(){

            m_Rigidbody.AddForce((jump_dir  + transform.forward*-1 ) * m_Thrust);

    }

void RotateLeft()
    {
        // The first call fixes the target yaw rotationAngule degrees left of the current heading,
        // so turns stack: yaw 10 with the default 90 targets -80.
        if(learp_mov ==0){
            obj_rotation = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y - rotationAngule, transform.rotation.eulerAngles.z);
            learp_mov = 0.01f;
            left_trigger = true;
            right_trigger = false;
            foward_trigger = false;
        }else if(learp_mov < 1){
            // Each step lerps from the current rotation by learp_mov*rotationSpeed, so with the
            // default 0.01 and learp_mov 0.5 it closes 0.5% of the remaining angle. learp_mov
            // grows by frame time, so the turn ends after about one second whether or not the
            // target is reached.
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(obj_rotation), learp_mov*rotationSpeed);
            learp_mov += Time.deltaTime;
        }else{
            learp_mov = 0;
            left_trigger = false;
        }
            
        
    }

    void RotateRight()
    {
        // Mirror of RotateLeft: the target is rotationAngule degrees to the right, and
        // right_trigger carries the turn across frames.
        if(learp_mov ==0){
            obj_rotation = new Vector3(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y + rotationAngule, transform.rotation.eulerAngles.z);
            learp_mov = 0.01f;
            left_trigger = false;
            right_trigger = true;
            foward_trigger = false;
        }else if(learp_mov < 1){
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(obj_rotation), learp_mov*rotationSpeed);
            learp_mov += Time.deltaTime;
        }else{
            learp_mov = 0;
            right_trigger = false;
        }
            
    }


    

    // Update is called once per frame
    void Update()
    {

    }

}
