using UnityEngine;

/// <summary>
/// Script with no behaviour. Start and Update are empty.
/// </summary>
public class matchText : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
