// The string, collection, time and object extensions are called from files of every part
// without a using directive for them, so the whole assembly imports their namespace.
global using EvbeDex.Common.ExtensionMethods;
