using UnityEngine;
using FluffyUnderware.Curvy.Controllers;
using DG.Tweening;

/// <summary>
/// The player's car: drives along the road splines, shows one of the car models, leans the shown
/// model into a drift and restarts the effects of lines, speed strips, jumps and landings.
/// </summary>
public class CarMgr : SplineController
{
    public GameObject[] cars;
    public GameObject UIShadow;

    public float waitSpeed;
    public float runSpeed;
    public float comboSpeed;
    public float turnAngle;

    public GameObject effectLine;
    public GameObject effectSpeed;
    public GameObject effectFly;
    public GameObject effectLand;

    int curCar = 0;

    public void ChangeCar(int idx)
    {
        curCar = idx;
        for (int i = 0; i < cars.Length; i++)
            cars[i].SetActive(i == idx);
    }

    public GameObject GetCar()
    {
        return cars[curCar];
    }

    public void RotateLookCar(float angle)
    {
        GetCar().transform.localEulerAngles += new Vector3(0, angle, 0);
    }

    public void ResetLookCar()
    {
        GetCar().transform.localEulerAngles = Vector3.zero;
    }

    public void StartWait()
    {
        RelativePosition = InitialPosition;
        Speed = waitSpeed;
        Play();
    }

    public void StartRun()
    {
        RelativePosition = 0;
        ContinueRunReset();
        Play();
    }

    public void StopRun()
    {
        Pause();
    }

    public void ContinueRunReset()
    {
        TurnMid();
        Speed = runSpeed;
    }

    public void TurnLeft(bool anim)
    {
        Turn(-turnAngle, anim);
    }

    public void TurnRight(bool anim)
    {
        Turn(turnAngle, anim);
    }

    public void TurnMid()
    {
        Turn(0, false);
    }

    /// <summary>
    /// Straightens the car; a perfect release passes its combo level, which adds to the speed.
    /// </summary>
    public void ResetTurn(int level, bool anim)
    {
        Turn(0, anim);
        Speed = runSpeed + level * comboSpeed;
    }

    void Turn(float angle, bool anim)
    {
        Transform body = GetCar().transform;
        DOTween.Kill(body);
        if (anim)
            body.DORotate(new Vector3(0, angle - body.localEulerAngles.y, 0), 0.2f, RotateMode.LocalAxisAdd);
        else
            body.localEulerAngles = new Vector3(0, angle, 0);
    }

    public void OnHitLine(int level)
    {
        Replay(effectLine);
    }

    public void OnSpeed()
    {
        Replay(effectSpeed);
    }

    public void OnFly()
    {
        Replay(effectFly);
    }

    public void OnLand()
    {
        effectFly.SetActive(false);
        Replay(effectLand);
    }

    // Off then on restarts the effect even if it was already showing.
    void Replay(GameObject effect)
    {
        effect.SetActive(false);
        effect.SetActive(true);
    }
}
