/*
 * Keeps the shot statistics that Dummy and AddScore write and formats them into the score texts.
 * It also drives the message line, the retry button and the force bar. The bar's parent is shown
 * and animated, and its child's x scale is read as the push force.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GUI : MonoBehaviour
{
    public Text messageText;

    public Transform forceBar;

    public Texture2D handCursor;

    public GameObject buttonRetry;

    public int shotForce;
    public string shotLimb;
    public float shotInitZ;
    public float shotEndZ;
    public int shotScore;

    public GameObject scores;
    public Text txtForce;
    public Text txtLimb;
    public Text txtDistance;
    public Text txtFractures;

    void Start ()
    {
        DeactivateForceBar();
        DeactivateRetry();

        scores.SetActive(false);
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) { Application.Quit(); }
    }

    public void SetMessageText(string t)
    {
        messageText.text = t;
    }

    public void ActivateScores()
    {
        scores.SetActive(true);
    }
    public void UpdateScores()
    {
        txtForce.text = "" + shotForce;
        txtLimb.text = shotLimb;
        // Distance is the start minus the end z of the hips. For example, 5 and 2 give "3m.", and
        // a fall toward +z shows a negative value.
        txtDistance.text = "" + (shotInitZ - shotEndZ) + "m.";
        txtFractures.text = "" + shotScore;
    }

    public void ActivateRetry()
    {
        buttonRetry.SetActive(true);
    }

    public void DeactivateRetry()
    {
        buttonRetry.SetActive(false);
    }

    /// <summary>
    /// Reloading scene 0 restarts the attempt. Dummy.Start then resets the time scale.
    /// </summary>
    public void ButtonRetry() { SceneManager.LoadScene(0); }

    public void ActivateForceBar()
    {
        forceBar.parent.gameObject.SetActive(true);
        forceBar.parent.gameObject.GetComponent<Animator>().SetTrigger("go");
    }

    public void DeactivateForceBar()
    {
        forceBar.parent.gameObject.SetActive(false);
    }

    public float GetForceBarForce()
    {
        return forceBar.transform.localScale.x;
    }
}
