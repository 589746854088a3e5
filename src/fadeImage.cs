using UnityEngine;
using UnityEngine.TestTools;

// Can be of a fixed time length in ticks, or fade over time.
public class fadeImage : MonoBehaviour
{

    public float delta;
    public float alpha_ = 1.0f;
    public Color newColor;
    public SpriteRenderer sr;
    public float duration_;
    public int endType;

    // Start is called before the first frame update
    void Start()
    {
        this.gameObject.SetActive(true);
        delta = 0.0f;
    }

    // Called from outside this script, upon using the prefab.
    public void spawnTime_(Sprite s, float x, float y, float duration, int fadeOrTime, int z = -300)
    {
        // Make sure it appears nice.
        Vector3 newPos = this.gameObject.transform.position;
        newPos.z = z;
        newPos.x = x;
        newPos.y = y;
        this.gameObject.transform.position = newPos;
        // Assumes 30 frames per second. A duration of 0 divides to infinity, so a fade ends on the
        // first frame.
        delta = 1.0f / (duration * 30f);
        if (fadeOrTime == 1)
            duration_ = duration;
        else
            duration_ = duration * 30f;
        sr = this.gameObject.GetComponent<SpriteRenderer>();
        sr.sprite = s;
        alpha_ = 1.0f;
        newColor = sr.material.color;
        endType = fadeOrTime;
    }

    // Called from outside this script, upon using the prefab.
    public void spawn_(Sprite s, float x, float y, float duration, int z = -300)
    {
        // Make sure it appears nice.
        Vector3 newPos = this.gameObject.transform.position;
        newPos.z = z;
        newPos.x = x;
        newPos.y = y;
        this.gameObject.transform.position = newPos;
        delta = 1.0f / (duration * 30f);
        duration_ = duration;
        sr = this.gameObject.GetComponent<SpriteRenderer>();
        sr.sprite = s;
        alpha_ = 1.0f;
        newColor = sr.material.color;
        endType = 1;
    }

    // Update is called once per frame
    void Update()
    {
        // End Type 0: Destroy after the duration in ticks has run out
        // End Type 1: Destroy after fading out
        if(endType == 0)
        {
            duration_--;
            if(duration_ <= 0f)
            {
                Destroy(this.gameObject);
            }
        }
        else
        {
            // Recomputed every frame from duration_. With duration 2, alpha drops by 1/60 each
            // frame and the fade takes 60 frames regardless of real frame rate.
            delta = 1.0f / (duration_ * 30f);
            alpha_ -= delta;
            newColor.a = alpha_;
            if (alpha_ <= 0)
            {
                Destroy(this.gameObject);
            }
            // Set even on the frame the object is destroyed, since Destroy takes effect at the end
            // of the frame.
            sr.material.color = newColor;
        }
    }
}
