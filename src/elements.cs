/*
 * Three frame-stepped helpers for a Unity scene, each moving its objects one step per call to its
 * own update(), which a caller must invoke every frame. reel turns a digit wheel toward a target
 * angle and passes overflow to a linked reel, so chained reels count like an odometer. obstacle
 * instantiates a prefab with one random sprite, then raises it, slides it left while flagging a
 * collision window, and lowers it. mechPlayer spins a shutter, plays an optional jump arc and
 * slides along x, but only while animating is true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class reel
{
	GameObject reelGO;
    reel carryReel;
	int value = 0;
    /// <summary>
    /// Only x is animated; y and z keep these values on every write.
    /// </summary>
    Vector3 rotation = new Vector3(0, 0, 90);
    float xRotation = 0; 
    /// <summary>
    /// Each digit adds -18 degrees to the target.
    /// </summary>
    float xRoationPerOnes = -18f;
    /// <summary>
    /// Moving one digit takes 18 / 3 = 6 frames.
    /// </summary>
    float xRotationPerFrame = 3f;
    bool xRotating = false;
    float xTargetRotation = 0;

	public reel(string name)
	{
        // The object must already exist in the scene.
        reelGO = GameObject.Find(name);
        resetReel();
	}

    public void update()
    {
        // Steps only toward a lower angle, because incReel only ever lowers the target when digits
        // is positive.
        if (!xRotating) { return; }
        xRotation -= xRotationPerFrame;
        // Clamping stops the wheel exactly on the target instead of overshooting by up to 3
        // degrees.
        if (xRotation <= xTargetRotation) { xRotation = xTargetRotation; xRotating = false; }
        rotation.x = xRotation;
        reelGO.transform.localEulerAngles = rotation;
    }

	public void resetReel()
	{
        value = 0;
        xRotation = 0;   
        xTargetRotation = 0; xRotating = false;
        rotation.x = xRotation;
        reelGO.transform.localEulerAngles = rotation;
    }

    /// <summary>
    /// Must be set before any increment pushes value past 9, because the carry calls this reel.
    /// </summary>
    public void setCarryReel(reel carryReel_)
    {
        carryReel = carryReel_;
    }

    public void incReel(int digits)
    {
        value += digits;   
        // Ten is subtracted once and 1 is carried, so value 8 plus 3 becomes 1 and the next reel
        // gets +1.
        if (value > 9) { value -= 10; carryReel.incReel(1); }  // carry to the next reel
        // The target keeps accumulating past -360, so update sees plain angles. Three digits add
        // -54, which takes 18 frames.
        xTargetRotation += (xRoationPerOnes * digits);
        xRotating = true;
	}
}

public class obstacle
{
    GameObject obstacleGO;
    GameObject[] sprites = new GameObject[3];
    /// <summary>
    /// Start position: x 8 on the right, y -15 below the visible band.
    /// </summary>
    Vector3 goPOS = new Vector3(8f, -15, 20.5f);

    public enum state { spawning, moving, despawning, despawned };
    public state currentState;
    float endingX = -8f;
    float xMovePerFrame = 0.08f;

    float hiddenY = -15f;
    float visibleY = -6f;
    float yMovePerFrame = 1f;

    bool collisionLeftEdge = false, collisionWindow = false, collisionRightEdge = false;
    public bool collisionWithPlayer = false;

    public bool scoredOn = false;

    public obstacle(GameObject parentIn, GameObject prefabIn, double secondsPerPanel)
    {
        obstacleGO = GameObject.Instantiate(prefabIn);
        sprites[0] = obstacleGO.transform.Find("sprite_0").gameObject;
        sprites[1] = obstacleGO.transform.Find("sprite_1").gameObject;
        sprites[2] = obstacleGO.transform.Find("sprite_2").gameObject;
        for (int i = 0; i < sprites.Length; i++) { sprites[i].SetActive(false); }
        // The int overload excludes 3, so one of sprite_0 to sprite_2 is shown.
        int rand = Random.Range(0,3);
        sprites[rand].SetActive(true);
        // With false, the prefab keeps its local values and is placed relative to the parent.
        obstacleGO.transform.SetParent(parentIn.transform, false);
        obstacleGO.transform.localPosition = goPOS;
        setXmoveSpeed(secondsPerPanel);
    }

    public bool update()
    {        
        switch (currentState)
        {
            case state.spawning:
                goPOS.y += yMovePerFrame;
                // Rising from -15 to -6 at 1 per frame takes 9 frames.
                if (goPOS.y >= visibleY) { goPOS.y = visibleY; currentState = state.moving; }
            break;

            case state.moving:
                goPOS.x -= xMovePerFrame;       
                // Each edge flag latches once. The window opens when x reaches 1.75 and closes at
                // -1.25, so it stays true over that 3-unit span.
                if (!collisionRightEdge && goPOS.x <= 1.75) { collisionRightEdge = true; collisionWindow = true; }
                if (!collisionLeftEdge && goPOS.x <= -1.25) { collisionLeftEdge = true; collisionWindow = false; }
                if (goPOS.x <= endingX) { goPOS.x = endingX; currentState = state.despawning; }
            break;

            case state.despawning:
                goPOS.y -= yMovePerFrame;
                // Returns true only on the frame it becomes despawned, and does so before writing
                // the transform. Later calls fall through the switch and return false.
                if (goPOS.y <= hiddenY) { goPOS.y = hiddenY; currentState = state.despawned; return true; }
            break;
        }
        obstacleGO.transform.localPosition = goPOS;
        return false;
    }

    public void setXmoveSpeed(double secondsPerPanel)
    {
        // The 0.75 seconds are removed before spreading the 16-unit run over frames.
        secondsPerPanel -= 0.75f;
        // The 16 units are the distance from x 8 to endingX -8, covered in (secondsPerPanel -
        // 0.75) * 50 frames. For 2.35 seconds this gives 16 / 80 = 0.2 per frame.
        xMovePerFrame = 16 / (float)(secondsPerPanel * 50f);        
    }

    public bool getCollisionWindow()
    {
        return collisionWindow;
    }

    public void destroy()
    {
        UnityEngine.Object.Destroy(obstacleGO);
    }   
}


public class mechPlayer // vertically 'flips' a mech animation, but also includes an optional jumping function that is not tied to the animation.
{
    GameObject mechGO;
    GameObject characterGO;
    GameObject characterLight;
    Animator mechAnim;
    public bool animating = false;
    Vector3 shutterRot = new Vector3(0, 0, 0);
    GameObject shutterGO;
    GameObject characterJumpGO;
    GameObject characterJumpLight;
    GameObject shutterJumpGO;
    Vector3 characterJumpPos;
    Vector3 shutterJumpPos;
    float rotateSpeed = 6.0f;
    bool canJump = false;
    /// <summary>
    /// Jump direction flag, set in jump() and flipped at the apex.
    /// </summary>
    bool jumpDir = true;   // true == up
    public bool jumpActive = false;
    public float jumpLerpPerFrame = 0.03f;
    /// <summary>
    /// Jump progress from 0 (ground) to 1 (apex).
    /// </summary>
    float jumpLerp = 0;

    float xPos, moveXspeedPerFrame = 0.05f;
    Vector3 position;
    bool xMoving = false;
    float moveXtarget;    

    AnonDelayedHandler moveXdoneHandler;

    public mechPlayer(string mechName, float xPos_, bool canJump_ = false, float rotateSpeed_ = 6.0f)
    {
        mechGO = GameObject.Find(mechName);
        characterGO = mechGO.transform.Find("character").gameObject;
        // Runs before characterLight is assigned. That is safe only because alsoTurnOff defaults
        // to false.
        mechAnim = characterGO.GetComponent<Animator>(); stopAnimation();
        characterGO.SetActive(false);
        characterLight = mechGO.transform.Find("bulb_0").gameObject;
        characterLight.SetActive(false);
        shutterGO = mechGO.transform.Find("shutter_0").gameObject;
        shutterRot = shutterGO.transform.localEulerAngles;
        rotateSpeed = rotateSpeed_;

        canJump = canJump_;
        // The jump objects are looked up only when canJump is true, so jump() and a turning-off
        // stopAnimation need it.
        if (canJump)
        {
            characterJumpGO = mechGO.transform.Find("jump").gameObject;
            characterJumpPos = characterJumpGO.transform.localPosition;
            characterJumpGO.SetActive(false);
            shutterJumpGO = mechGO.transform.Find("shutter_1").gameObject;
            shutterJumpPos = shutterJumpGO.transform.localPosition;
            characterJumpLight = shutterJumpGO.transform.Find("bulb_1").gameObject;
            characterJumpLight.SetActive(false);
        }        

        position = mechGO.transform.localPosition;
        xPos = xPos_;
        position.x = xPos;
        mechGO.transform.localPosition = position;
    }

    public void update()
    {        
        // Jumping and x movement also freeze while animating is false.
        if (!animating) { return; }

        shutterRot.x -= (rotateSpeed);
        shutterGO.transform.localEulerAngles = shutterRot;

        if (jumpActive)
        {

            if (jumpDir)
            { 
                // At 0.03 per frame the lerp needs 34 frames up and 34 down.
                jumpLerp += jumpLerpPerFrame; if (jumpLerp >= 1) { jumpLerp = 1; jumpDir = false; } 
            }
            else
            {   
                jumpLerp -= jumpLerpPerFrame; 
                if (jumpLerp <= 0) 
                { 
                    jumpLerp = 0; jumpActive = false; 
                    // Landing swaps the jump sprite and light back for the normal ones, undoing
                    // jump().
                    characterGO.SetActive(true); characterLight.SetActive(true); characterJumpGO.SetActive(false); characterJumpLight.SetActive(false); 
                } 
            }

            // The character rises from y 0.5 to 4 as the shutter moves from z -4 to -7.
            characterJumpPos.y = Mathf.Lerp(0.5f, 4f, jumpLerp);
            characterJumpGO.transform.localPosition = characterJumpPos;
            shutterJumpPos.z = Mathf.Lerp(-4, -7, jumpLerp);
            shutterJumpGO.transform.localPosition = shutterJumpPos;
        }

        if (xMoving)
        {
            // Moves only rightward. A target left of the current x passes the check on the first
            // frame and snaps there.
            position.x += moveXspeedPerFrame;
            if (position.x >= moveXtarget) 
            {
                position.x = moveXtarget;
                xMoving = false;
                // The callback fires once, on arrival.
                if (moveXdoneHandler != null) moveXdoneHandler();
            }            
            mechGO.transform.localPosition = position;
        }
    }

    public void jump()
    {
        // A second call mid-jump is ignored, so it cannot restart the arc.
        if (jumpActive) { return; }
        jumpActive = true; jumpLerp = 0; jumpDir = true;
        characterGO.SetActive(false); characterLight.SetActive(false); characterJumpGO.SetActive(true); characterJumpLight.SetActive(true);
    }

    public void setLight(bool state)
    {
        characterLight.SetActive(state);
    }    

    public void moveXto(float xPos_, AnonDelayedHandler moveXdoneHandler_ = null)
    {
        xMoving = true;
        moveXtarget = xPos_;
        moveXdoneHandler = moveXdoneHandler_;
    }

    public void placeXat(float xPos_)
    {
        // Cancels any move in progress without calling its callback.
        xMoving = false;
        position.x = xPos_;
        mechGO.transform.localPosition = position;
    }

    public void startAnimation()
    {
        characterGO.SetActive(true);
        mechAnim.speed = 1f;
        animating = true;
    }

    public void stopAnimation(bool alsoTurnOff = false)
    {        
        mechAnim.speed = 0f;
        animating = false;
        if (alsoTurnOff) { characterGO.SetActive(false); characterLight.SetActive(false); if (canJump) { characterJumpGO.SetActive(false); characterJumpLight.SetActive(false); } }
    }

    public void resetCleanup()
    {
        // Shows the normal character and light but leaves the animator frozen and animating
        // unchanged.
        characterGO.SetActive(true); characterLight.SetActive(true); mechAnim.speed = 0f;
    }
}
