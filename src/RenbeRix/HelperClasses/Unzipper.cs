/*
 * Reads a zip archive from a stream and keeps each file entry as an UnzippedFile, with its
 * metadata and its fully read content. Files returns them as a new array. Each Unzip call appends
 * to the same list.
 */
using System;
using System.IO;
using System.Collections;

using EvbeDex.Compression.Zip;

namespace RenbeRix.HelperClasses
{
	class Unzipper
	{
		public Unzipper()
		{
			m_files = new ArrayList();
		}

		public void Unzip(Stream stream, bool ignoreInvalidEntries)
		{
			ZipFile zip = new ZipFile(stream);

			foreach(ZipEntry entry in zip)
			{
				if(entry.IsDirectory) // file only
					continue;

				// Errors while reading an entry are swallowed when ignoreInvalidEntries is set,
				// and that entry is skipped. Errors from opening or walking the archive happen
				// outside this try and propagate.
				try
				{
					UnzippedFile file = new UnzippedFile();
					file.Comment = entry.Comment;
					file.IsEncrypted = entry.IsCrypted;
					file.Path = entry.Name;
					file.Name = Path.GetFileName(file.Path);
					file.Version = entry.Version;
					file.Content = StreamUtils.StreamToBytesNoSeek(zip.GetInputStream(entry));
					file.Size = file.Content.Length;
					m_files.Add(file);
				}
				catch
				{
					if (!ignoreInvalidEntries)
						throw;

					continue; // corrupt or otherwise invalid file
				}
			}
		}

		public UnzippedFile[] Files
		{
			get { return (UnzippedFile[])m_files.ToArray(typeof(UnzippedFile)); }
		}

		private ArrayList m_files;
	}

	class UnzippedFile
	{
		public UnzippedFile()
		{
			
		}

		public string Comment;
		public bool IsEncrypted;
		public string Path;
		public string Name;
		public int Version;
		public byte[] Content;
		public int Size;
	}
}
