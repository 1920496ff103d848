/*
 * Turns held trick buttons into one pending trick on each press edge, and keeps it until
 * ResetInput.
 */
using UnityEngine;

public class TrickInput
{
    public Trick? nextTrick { get; private set; }

    public void ResetInput()
    {
        nextTrick = null;
    }

    private PlayerInput.Trick lastInput;

    public void DecodeInput(PlayerInput.Trick input)
    {
        // If several buttons go down together, later checks win, so PopShuvit beats the rest.
        if (!lastInput.kickflip && input.kickflip) nextTrick = Trick.Kickflip;
        if (!lastInput.backflip && input.backflip) nextTrick = Trick.Backflip;
        if (!lastInput.tada && input.tada) nextTrick = Trick.Tada;
        if (!lastInput.popShuvit && input.popShuvit) nextTrick = Trick.PopShuvit;
        lastInput = input;
    }
}
