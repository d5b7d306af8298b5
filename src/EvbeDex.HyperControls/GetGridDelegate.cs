/*
 * Delegate type that takes a grid, a callback flag and a session key, and returns a grid.
 */
namespace EvbeDex.HyperControls
{
    public delegate SuperHyperGrid GetGridDelegate(SuperHyperGrid HG, bool IsCallback, string sessionKey);
}
