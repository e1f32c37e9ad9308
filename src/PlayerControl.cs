/*
 * Drives the car from named button actions and mirrors them on the on-screen buttons. Start sends
 * StartRecordOrPlay to this object's components and caches the button materials. Start also
 * spreads the button groups to fit the screen's aspect ratio. ExternalControl and Update feed
 * action names into DoAction, which sets the CarScript steering, throttle and brake for the
 * current frame. LateUpdate then shows the pressed state and zeroes every input, so each action
 * must be sent again every frame. Update also samples the car's path into levelData and writes it
 * to a file on Tab.
 */
using System.IO;
using System.Text;
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    public Transform leftButton;
    public Transform rightButton;
    public Transform gasButton;
    public Transform brakeButton;
    public Camera guiCam;
    public Camera mainCam;

    public CarScript carScript;

    Material leftMat, rightMat, gasMat, brakeMat;
    /// <summary>
    /// Set by DoAction during the frame and cleared at the end of each LateUpdate.
    /// </summary>
    bool leftClicked, rightClicked, gasClicked, brakeClicked;
    bool brake;

    /// <summary>
    /// True means forward gear; it only flips once the car moves slower than 2.
    /// </summary>
    bool direction = true;

    Vector3 lastCheckPos;
    StringBuilder levelData = new StringBuilder();

    void Start()
    {
        SendMessage("StartRecordOrPlay", SendMessageOptions.DontRequireReceiver);

        carScript = GetComponent<CarScript>();
        leftMat = leftButton.renderer.material;
        rightMat = rightButton.renderer.material;
        gasMat = gasButton.renderer.material;
        brakeMat = brakeButton.renderer.material;

        // Extra width compared with 4:3, e.g. for 16:9, 1.7778 - 1.3333 = 0.444, so each group
        // moves 2.22 units outward.
        float ratioDiff = (float)Screen.width / Screen.height - 1.333334f;
        float horizontalShift = ratioDiff * 5;

        leftButton.parent.Translate(-horizontalShift, 0, 0, Space.World);
        gasButton.parent.Translate(horizontalShift, 0, 0, Space.World);
    }

    public void ExternalControl (string item)
    {
        if (!GameLoop.gameOver)
            DoAction(item);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            File.WriteAllText(@"C:\Level" + Time.time + ".txt", levelData.ToString());
            lastCheckPos = Vector3.zero;
            levelData = new StringBuilder();
        }

        // A new point is logged each time the car is more than 12 units from the last logged
        // point.
        if ((transform.position - lastCheckPos).magnitude > 12f)
        {
            float prec = 1000;
            lastCheckPos = transform.position;
            // Keeps three decimals by truncating toward zero, e.g. 12.34567 becomes 12345 and then
            // 12.345.
            float x = (int)(lastCheckPos.x * prec) / prec;
            float z = (int)(lastCheckPos.z * prec) / prec;
            
            levelData.Append(x + "," + z + "\r\n");
        }

        // Once the game is over, the car brakes every frame, and ExternalControl input is ignored.
        if (GameLoop.gameOver)
        {
            DoAction("Brake");
            return;
        }
    }
    
    void LateUpdate()
    {
        leftMat.mainTextureOffset = new Vector2(leftClicked ? 0 : 0.5f, 0.5f);
        rightMat.mainTextureOffset = new Vector2(rightClicked ? 0 : 0.5f, 0.5f);
        gasMat.mainTextureOffset = new Vector2(gasClicked ? 0.25f : 0.75f, 0);
        brakeMat.mainTextureOffset = new Vector2(brakeClicked ? 0 : 0.5f, 0);

        // Runs after all input for the frame, so with no action sent the car coasts with no
        // steering.
        carScript.throttle = 0;
        carScript.horizontal = 0;
        leftClicked = false;
        rightClicked = false;
        gasClicked = false;
        brakeClicked = false;
        brake = false;
    }

    void DoAction (string item)
    {
        switch (item)
        {
            case "Left":
                leftClicked = true;
                // Mathf.Lerp clamps t to 1, so below 200 fps steering jumps straight to full lock.
                carScript.horizontal = Mathf.Lerp(carScript.horizontal, -1, Time.deltaTime * 200f);
                break;
            case "Right":
                rightClicked = true;
                carScript.horizontal = Mathf.Lerp(carScript.horizontal, 1, Time.deltaTime * 200f);
                break;
            case "Gas":
                gasClicked = true;
                if (direction)
                {
                    carScript.throttle = Mathf.Lerp(carScript.throttle, 1, Time.deltaTime * 100f);
                }
                else
                {
                    // Gas pressed while reversing brakes until the speed drops under 2, then
                    // switches to forward without adding throttle on that call.
                    if (rigidbody.velocity.magnitude < 2)
                    {
                        direction = true;
                    }
                    else
                    {
                        brake = true;
                    }
                }
                break;
            case "Brake":
                brakeClicked = true;
                if (!direction)
                {
                    carScript.throttle = Mathf.Lerp(carScript.throttle, -1, Time.deltaTime * 100f);
                }
                else
                {
                    // Brake pressed while going forward works the same way before it engages
                    // reverse.
                    if (rigidbody.velocity.magnitude < 2)
                    {
                        direction = false;
                    }
                    else
                    {
                        brake = true;
                    }
                }
                break;
        }       
        
        // Runs for every action, so steering alone passes any brake already set earlier in the
        // same frame.
        carScript.DoBrake(brake);
    }
}
