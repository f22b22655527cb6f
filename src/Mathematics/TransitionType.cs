namespace TheBridge.Mathematics
{
    /// <summary>
    /// How a <see cref="tfloat"/> moves from its previous value to its target.
    /// </summary>
    internal enum TransitionType
    {
        Linear,
        Cubic
    }
}
