namespace EvbeDex.Events
{
    public delegate EventManagerHooks LoadHooksDelegate();
}
