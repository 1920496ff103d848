using System;
using UnityEngine;

[Serializable]
public struct PlayerInput
{
    public Vector2 rawMove;
    public Vector2 move;
    public bool jump;
    public bool pedal;
    public bool brake;
    public bool grind;
    public bool manual;
    public Trick trick;

    [Serializable]
    public struct Trick
    {
        public bool kickflip;
        public bool backflip;
        public bool tada;
        public bool popShuvit;
    }

    /// <summary>
    /// -1 is full braking: the brake button gives it, otherwise the stick's y (pulling back brakes).
    /// </summary>
    public float GetBrake()
    {
        return brake ? -1 : move.y;
    }
}
