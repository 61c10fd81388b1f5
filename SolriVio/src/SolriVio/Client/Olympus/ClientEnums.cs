namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Whose name a CharacterName shows; it picks the label colours (CharacterName.SetDisplayName).
    /// </summary>
    public enum CharacterNameType
    {
        Self,
        OtherPlayer,
        Enemy,
        Boss,
    }

    /// <summary>
    /// Parts of the reconnect overlay shown (ConnectingDisplayer): None hides it, Trigger blocks
    /// input while an online operation waits, Prompt shows the connecting prompt once the prompt
    /// delay is reached, Timeout offers the redo.
    /// </summary>
    public enum ConnectingStatus
    {
        None,
        Trigger,
        Prompt,
        Timeout,
    }

    /// <summary>
    /// Movement state of a CharacterBehaviour; Init is also its resting state.
    /// </summary>
    public enum CharacterMoveState
    {
        Init,
        Running,
        Pausing,
    }

    /// <summary>
    /// Which curves a floating number uses (FloatHpNumbers).
    /// </summary>
    public enum FloatEffectType
    {
        Default,
        CriticalHit,
        Aura,
    }

    /// <summary>
    /// Where a row of sprite digits is anchored (CommonUtils.DisplaySpriteNumsByOverlap).
    /// </summary>
    public enum Alignment
    {
        Left,
        Center,
        Right,
    }
}
