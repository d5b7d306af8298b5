namespace EvbeDex.ZallaLio.Remoting
{    
}
