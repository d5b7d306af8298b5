using System.Text;
using System.Web;
using EvbeDex.Standards.Contacts;
using System.IO;
using EvbeDex.Compression.Zip;
using System;
using EvbeDex.Common;
using System.Collections;
using RenbeRix.HelperClasses.Users;

namespace RenbeRix.HelperClasses
{
    internal class Zipper
    {
        public Zipper()
        {
        }

        private byte[] m_archive;

        /// <summary>
        /// Zips the VCard items up
        /// </summary>
        /// <param name="vCards"></param>
        public void Zip(VCard[] vCards)
        {
            Hashtable hashDupName = new Hashtable();
            MemoryStream ms = new MemoryStream();
            using (ZipOutputStream s = new ZipOutputStream(ms))
            {
                s.SetLevel(9); // 0-9, 9 being the highest compression
                s.UseZip64 = EvbeDex.Compression.Zip.UseZip64.Off;

                foreach (VCard vcard in vCards)
                {
                    //Get the data to put into the zip
                    byte[] bdata = Encoding.GetEncoding(UserCache.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress).textEncoding).GetBytes(vcard.ToString());
                    // Round-trip through ASCII turns any character that is not ASCII into '?',
                    // which is then replaced as an invalid character below.
                    byte[] bname = System.Text.Encoding.ASCII.GetBytes(vcard.FormattedName);
                    char[] invalidChars = new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

                    string filename = System.Text.Encoding.ASCII.GetString(bname);
                    foreach (char invalidChar in invalidChars)
                        filename = filename.Replace(invalidChar, '_');

                    //check if the filename already exists, and, if so, append a number to it!
                    object o = hashDupName[filename];
                    // Duplicates get a counter: the first "Ann" stays "Ann", the second becomes
                    // "Ann2", the third "Ann3"; a suffixed name is not checked again against
                    // existing names.
                    if (o != null)
                    {
                        int i = (int)o;
                        i++;
                        hashDupName[filename] = i;
                        filename += i.ToString();
                    }
                    else
                    {
                        hashDupName[filename] = 1;
                    }

                    //write it to the zip
                    s.PutNextEntry(new ZipEntry(filename + ".vcf"));
                    s.Write(bdata, 0, bdata.Length);
                }
                // Finish writes the zip directory, so the archive is complete before the buffer is
                // copied out.
                s.Finish();
                s.Flush();
                m_archive = ms.ToArray();
            }
        }

        /// <summary>
        /// Saves the Zip file
        /// </summary>
        /// <param name="filename">save location</param>
        public void Save(string filename)
        {
            // Save must follow Zip; before that, m_archive is null.
            FileUtils.SaveFile(filename, m_archive);
        }
    }
}
