/*
 * Event data that carries a request path; a handler sets ShouldProcessRequest, which stays false
 * unless a handler sets it.
 */
using System;

namespace RenbeRix.HelperClasses.WebDAV.HelperClasses
{
    public class ProcessRequestArgs : EventArgs
	{
        public string Path;
        public bool ShouldProcessRequest;

		public ProcessRequestArgs(string path)
		{
			Path = path;
		}
	}
}
