namespace ZallaLio.RemoteInterface.DataClasses
{    
}
