/*
 * Drives the claw's hinge motor in one of two directions and records which way it was last sent in
 * the Opening and Closing flags.
 */
using UnityEngine;

public class Hook : MonoBehaviour
{
    public bool Opening;
    public bool Closing;
    public HingeJoint HJ;
    Transform Tr;

    void Start()
    {
        Tr = GetComponent<Transform>();
        HJ = GetComponent<HingeJoint>();
    }

    void Update()
    {
    }

    public void Open()
    {
        Opening = true;
        Closing = false;
        // JointMotor is a struct, so the copy is edited and assigned back; -50 opens the hook and
        // +50 closes it.
        JointMotor Motor = HJ.motor;
        Motor.targetVelocity = -50;
        HJ.motor = Motor;
    }

    public void Close()
    {
        Opening = false;
        Closing = true;
        JointMotor Motor = HJ.motor;
        Motor.targetVelocity = 50;
        HJ.motor = Motor;
    }
}
