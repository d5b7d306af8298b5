/// <summary>
/// Callback types: one takes a message line by reference, so it can replace the line; the other
/// takes a block of bytes.
/// </summary>
public delegate void MessageLineFeederDelegate(ref string messageLine);
public delegate void MessageByteFeederDelegate(byte[] byteBlock);
