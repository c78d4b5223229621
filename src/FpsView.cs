/*
 * Measures frame rate in half-second windows of real time and, once a five-second wait has passed,
 * averages the first 20 samples. It logs that average and turns off shadows on the serialized
 * light if the average is under 10 fps. Start schedules endWait through Invoke by its string name,
 * so renaming endWait silently stops the wait from ending.
 */
using UnityEngine;
public class FpsView : MonoBehaviour
{
    [SerializeField]
    Light light;
    int frameCount = 0;
    float prevTime = 0.0f;
    float fps;
    int countNum;
    float totalNum;
    float ave;

    bool onWait = true;

	// Use this for initialization
	void Start ()
    {
        frameCount = 0 ;
        prevTime = 0.0f;
        onWait = true;
        Invoke("endWait", 5.0f);

    }

    void endWait()
    {
        onWait = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
        ++frameCount;
        float time = Time.realtimeSinceStartup - prevTime;

        if (time >= 0.5f)
        {
            // For example, 31 frames over 0.52 s gives about 59.6 fps.
            fps = frameCount / time;
            frameCount = 0;
            prevTime = Time.realtimeSinceStartup;

            if (!onWait)
            {
                if (countNum <= 20)
                {
                    ++countNum;
                    totalNum += fps;
                    // The average is computed and acted on a single time, when the count reaches
                    // exactly 20.
                    if (countNum == 20)
                    {
                        ave = totalNum / countNum;
                        Debug.Log("FPS-AVERAGE: " + ave);

                        if (ave < 10)
                        {
                            light.shadows = LightShadows.None;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pauses the skater, hides its object and drops it from the shared skater list.
    /// </summary>
    void removeBot(Skater sk)
    {
        sk.skai.ToPause(true);
        sk.gameObject.SetActive(false);
        DB.instance.Skaters.Remove(sk);
    }

	void OnGUI () {

	}

}
