/*
 * Switches between four virtual camera objects by activating exactly one of them. Start shows the
 * wait view, and Dummy then calls run on the first click, shot after the trip and fall after the
 * push.
 */
using UnityEngine;

public class VCamera : MonoBehaviour
{
    public Transform vCamWait;
    public Transform vCamRun;
    public Transform vCamShot;
    public Transform vCamFall;

	void Start ()
    {
        vCamRun.gameObject.SetActive(false);
        vCamShot.gameObject.SetActive(false);
        vCamFall.gameObject.SetActive(false);
        vCamWait.gameObject.SetActive(true);
    }
	public void SetVCamRun ()
    {
        // Every setter sets all four objects, so the result does not depend on which view was
        // active before.
        vCamRun.gameObject.SetActive(true);
        vCamShot.gameObject.SetActive(false);
        vCamFall.gameObject.SetActive(false);
        vCamWait.gameObject.SetActive(false);
    }
    public void SetVCamShot()
    {
        vCamRun.gameObject.SetActive(false);
        vCamShot.gameObject.SetActive(true);
        vCamFall.gameObject.SetActive(false);
        vCamWait.gameObject.SetActive(false);
    }
    public void SetVCamFall()
    {
        vCamRun.gameObject.SetActive(false);
        vCamShot.gameObject.SetActive(false);
        vCamFall.gameObject.SetActive(true);
        vCamWait.gameObject.SetActive(false);
    }
}
