using UnityEngine;

/// <summary>
/// Grab: the hooks open and the claw goes down until it touches an item or reaches Depth, then
/// the hooks close and it goes back up, where the hooks open again.
/// </summary>
public class ClawController : MonoBehaviour
{
    public GameObject ControlsMenu;
    public Transform Claw;
    public Hook[] Hooks;
    public float Speed = 3;
    public float Depth = 3;
    bool GoingDown;
    bool GoingUp;
    float TopY;

    public void Grab()
    {
        if (GoingDown || GoingUp)
        {
            return;
        }
        TopY = Claw.position.y;
        GoingDown = true;
        OpenHooks();
    }

    public void StartGrabbing()
    {
        if (!GoingDown)
        {
            return;
        }
        GoingDown = false;
        GoingUp = true;
        for (int i = 0; i < Hooks.Length; i++)
        {
            Hooks[i].Close();
        }
    }

    void Update()
    {
        if (GoingDown)
        {
            Claw.Translate(0, -Speed * Time.deltaTime, 0);
            if (Claw.position.y <= TopY - Depth)
            {
                StartGrabbing();
            }
        }
        else if (GoingUp)
        {
            Claw.Translate(0, Speed * Time.deltaTime, 0);
            if (Claw.position.y >= TopY)
            {
                Claw.position = new Vector3(Claw.position.x, TopY, Claw.position.z);
                GoingUp = false;
                OpenHooks();
            }
        }
    }

    void OpenHooks()
    {
        for (int i = 0; i < Hooks.Length; i++)
        {
            Hooks[i].Open();
        }
    }
}
