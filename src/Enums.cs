/// <summary>
/// Named values shared across the game: tricks, spells, input schemes, locations and tutorial
/// tasks. Each value's integer follows its declaration order from zero, so reordering members
/// changes their numbers.
/// </summary>
public enum Trick
{
    Ollie,
    Kickflip,
    Backflip,
    PopShuvit,
    Tada,
    Spin180,
    RailGrind,
    Manual
}

public enum MagicSpell
{
    Boost,
    CreateRamp,
    UpDash,
    Helicopter,
    Glide,
    CreateSpeed,
    CreateBounce,
    CreateCannon,
    SuperDash,
    SuperHelicopter
}

/// <summary>
/// GetPlayerInputDevice maps the "Gamepad" scheme to Gamepad and every other case to Keyboard.
/// </summary>
public enum InputControlScheme
{
    Keyboard,
    Gamepad
}

public enum Location
{
    Tutorial,
    Park,
    Market,
    Suburb
}

public enum TutorialTask
{
    Push,
    MoveAround,
    Brake,
    Ollie,
    HighJump,
    Kickflip,
    Backflip,
    PopShuvit,
    Tada,
    Grind,
    Revert,
    SetCheckpoint,
    GoToCheckpoint,
    Tag,
    SwitchGraffitiLeft,
    SwitchGraffitiRight,
    TalkToTony,
    RadicalRamp,
    SpectacularSpeed,
    DaringDash,
    FearlessFlight
}
