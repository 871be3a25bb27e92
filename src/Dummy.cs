/*
 * Runs one attempt as a state machine. A click in IDLE starts the run camera, and RUN follows a
 * second later. Hitting a Box trips the dummy into slow motion, frees the items and shows the
 * force bar. A click on the dummy during TRIP turns on the ragdoll and pushes it with the bar's
 * force. FALL then streams the hips position to GUI for scoring until the retry button appears.
 * Fail takes the same path into FALL without a push. The dummy, the AddScore parts and GUI share
 * the shot fields on GUI.
 */
using UnityEngine;

public class Dummy : MonoBehaviour
{
    public float pushForce = 20f;

    public float runVelocity = 1f;

    public AudioClip sndGrito;
    public AudioClip sndOutch;
    public AudioClip sndFractura;
    public AudioClip sndGolpe;
    public AudioClip sndPaso;
    public AudioClip sndGrito2;

    public AudioSource audioSource;
    public GameObject sangre;
    public LayerMask impulseMask;

    public GUI gui;

    public enum STATE { IDLE, RUN, TRIP, FALL, FAIL, END };
    public STATE state;

    public Transform[] items;
    public Transform hips;

    private Animator ani;
    public float oldZ;
    public float timer;

    void Start ()
    {
        ani = GetComponent<Animator>();
        DeactivateRagdoll();

        audioSource = GetComponent<AudioSource>();

        // Time.timeScale stays set when Retry reloads the scene, so it is reset here. In every
        // slow-motion step fixedDeltaTime is kept at 0.02 × timeScale, which holds physics at 50
        // steps per real second.
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02f;

        gui.SetMessageText("Click MOUSE to START");
        gui.DeactivateRetry();
    }

    void Update()
    {
        switch(state)
        {
            case STATE.IDLE: //Idle

                if(Input.GetMouseButtonDown(0))
                {
                    Camera.main.GetComponent<VCamera>().SetVCamRun();

                    // Invoke delays count scaled time, and RUN begins one second after the click.
                    Invoke("Go", 1.0f);
                    gui.SetMessageText("");
                }
               
                break;
            case STATE.RUN: //Run

                transform.Translate(0, 0, runVelocity * Time.deltaTime);

                break;

            case STATE.TRIP: //Trip
                
                // While tripping, the body rises at a quarter of the run speed as it keeps moving
                // forward. Clicking in this state is the only way to trigger the push.
                transform.Translate(0, runVelocity * 0.25f * Time.deltaTime, runVelocity * Time.deltaTime);

                if (Input.GetMouseButtonDown(0)) { Impulse(); }

                break;

            case STATE.FALL: //Fall

                // This reads the hips bone, the same point used for shotInitZ, so the distance
                // compares one point with itself.
                gui.shotEndZ = hips.transform.position.z;
                gui.UpdateScores();

                break;
        }
    }

    public void DeactivateRagdoll()
    {
        ani.enabled = true;
        // SetKinematic also gives every descendant an AddScore, so this first call from Start
        // wires up the body parts before any collision.
        SetKinematic(hips, true);

        foreach (Transform t in items)
        {
            // The items are parented to the dummy so they travel with it during the run, and the
            // Box collision releases them.
            t.GetComponent<Rigidbody>().isKinematic = true;
            t.parent = transform;
        }
    }

    public void ActivateRagdoll()
    {
        ani.enabled = false;
        SetKinematic(hips, false);

        // Half-speed fall: 0.5 × 0.02 = 0.01.
        Time.timeScale = 0.5f;
        Time.fixedDeltaTime = 0.01f;
        gui.DeactivateForceBar();
    }

    public void Impulse()
    {
        RaycastHit hit;
        // A thin sphere of radius 0.05 along the mouse ray widens the aim. Only layers in
        // impulseMask are hit.
        if (Physics.SphereCast(Camera.main.ScreenPointToRay(Input.mousePosition), 0.05f, out hit, float.PositiveInfinity, impulseMask))
        {
            if(hit.transform.tag == "Dummy")
            {
                ActivateRagdoll();
                                
                audioSource.pitch = Random.Range(0.75f, 1.25f);
                audioSource.PlayOneShot(sndGolpe);

                audioSource.pitch = Random.Range(0.75f, 1.25f);
                audioSource.PlayOneShot(sndGrito2);

                gui.shotInitZ = hips.transform.position.z;

                Rigidbody rb = hit.transform.gameObject.GetComponent<Rigidbody>();
                // The force is the force bar's x scale. For example, 0.5 with pushForce 20 gives
                // an impulse of 10 along the dummy's forward axis, applied at the hit point and
                // also to every item.
                float force = gui.GetForceBarForce();
                rb.AddForceAtPosition(transform.forward * force * pushForce, hit.point, ForceMode.Impulse);
                foreach(Transform t in items)
                {
                    t.GetComponent<Rigidbody>().AddForce(transform.forward * force * pushForce, ForceMode.Impulse);
                }
                // The force is stored as a percentage, so 0.73 becomes 73.
                gui.shotForce = (int)(force * 100.0f);

                // Strips the rig prefix so the score shows the plain bone name.
                gui.shotLimb = hit.transform.name.Replace("mixamorig:", "");

                gui.SetMessageText("");
                state = STATE.FALL;
                // At timeScale 0.5 these scaled delays last 0.5 real seconds, and the retry delay
                // below lasts 10.
                Invoke("CameraFall", 0.25f);
                Invoke("ActivateScores", 0.25f);


                Invoke("ActivateRetry", 5.0f);
            }
            else
            {
                gui.SetMessageText("Only click OVER dummy!!!");
            }
        }
        else
        {
            gui.SetMessageText("Click OVER dummy!!!");
        }
    }

    /// <summary>
    /// Ends the attempt without a push. The ragdoll goes limp and FALL still tracks the distance,
    /// and the retry button appears after 2 scaled seconds, which is 4 real seconds at timeScale
    /// 0.5.
    /// </summary>
    public void Fail()
    {
        gui.SetMessageText("FAIL!!!");
        ActivateRagdoll();
        state = STATE.FALL;
        Invoke("ActivateRetry", 2.0f);
    }

    void SetKinematic(Transform _transform, bool _isKinematic)
    {
        // Recurses through every descendant. Each one with a Rigidbody gets this object's tag and
        // the kinematic flag, which lets Impulse's tag test match the parts when this object is
        // tagged Dummy. Any descendant without an AddScore gets one that points back here.
        foreach (Transform t in _transform)
        {
            Rigidbody r = t.GetComponent<Rigidbody>();
            if(r)
            {
                t.tag = tag;
                r.isKinematic = _isKinematic;
            }

            if (!t.GetComponent<AddScore>())
            {
                t.gameObject.AddComponent<AddScore>().dummy = this;
            }
            
            SetKinematic(t, _isKinematic);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.transform.tag == "Box")
        {
            audioSource.pitch = Random.Range(0.75f, 1.25f);
            audioSource.PlayOneShot(sndGrito);

            audioSource.pitch = Random.Range(0.75f, 1.25f);
            audioSource.PlayOneShot(sndOutch);

            state = STATE.TRIP;

            ani.SetTrigger("trip");

            // Slows time to one tenth: 0.1 × 0.02 = 0.002.
            Time.timeScale = 0.1f;
            Time.fixedDeltaTime = 0.002f;

            // A velocity change kicks the box forward and up regardless of its mass.
            collision.transform.GetComponent<Rigidbody>().AddForce((transform.forward + Vector3.up), ForceMode.VelocityChange);

            // As a trigger, this collider stops producing collisions, so this handler cannot fire
            // again from it.
            GetComponent<BoxCollider>().isTrigger = true;

            // 0.05 scaled seconds at timeScale 0.1 is half a real second before the force bar
            // appears.
            Invoke("CameraShot", 0.05f);

            foreach (Transform t in items)
            {
                t.GetComponent<Rigidbody>().isKinematic = false;
                t.parent = null;
            }
        }
    }

    void CameraShot()
    {
        gui.SetMessageText("Push him!!! Click over dummy.");
        gui.ActivateForceBar();
        Camera.main.GetComponent<VCamera>().SetVCamShot();
    }

    void CameraFall()
    {
        Camera.main.GetComponent<VCamera>().SetVCamFall();
    }

    void Go()
    {
        state = STATE.RUN;
        ani.SetTrigger("go");
    }

    void ActivateRetry()
    {
        gui.ActivateRetry();
    }

    void ActivateScores()
    {
        gui.ActivateScores();
    }

    public void SndPaso()
    {
        // Each step sound gets its own random pitch.
        audioSource.pitch = Random.Range(0.75f, 1.25f);
        audioSource.PlayOneShot(sndPaso);
    }
}
