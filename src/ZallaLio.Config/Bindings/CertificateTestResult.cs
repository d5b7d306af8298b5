namespace ZallaLio.Config.Bindings
{
	/// <summary>
	/// The outcome of checking a port's certificate file: missing, not a usable certificate (or
	/// wrong password), or loaded.
	/// </summary>
	public enum CertificateTestResult
	{
		Passed,
		FileNotFound,
		NotValid
	}
}
