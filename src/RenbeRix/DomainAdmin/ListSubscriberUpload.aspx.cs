/*
 * Imports mailing-list subscribers from an uploaded CSV file into the list named by the listid and
 * list query values. The upload handler checks that a file is present, has a .csv extension and
 * fits the 5 MB limit set at page load. It then looks for a header row with an email address
 * column in the first or second line, maps each later row to a ListSubscriber and sends them all
 * in one RemoteWrapper call. Any failure sets ResultFailure and returns, and success closes the
 * popup through a startup script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using RenbeRix.HelperClasses;
using ZallaLio.Config.MailingLists;
using EvbeDex.Common.IO.Csv;

namespace RenbeRix.DomainAdmin
{
	public partial class frmListSubscriberUpload : CustomPage
	{
		private int _destinationListID;
		private string _destinationListType = string.Empty;

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			UploadButton.Click += UploadButtonOnClick;
			_destinationListID = Request.QueryInt("listid", 0);
			// listid defaults to 0 and list to an empty string when they are absent.
			_destinationListType = Request.QueryString["list"] ?? string.Empty;
		}

		private void UploadButtonOnClick(object sender, EventArgs args)
		{
			if (FileUploader.Filename == string.Empty)
			{
				ResultFailure = Strings.DomainAdmin.frmListSubscriberUpload.FileIsRequired;
				return;
			}

			if (!Path.GetExtension(FileUploader.Filename).EqualsInvariant(".csv"))
			{
				ResultFailure = Strings.DomainAdmin.frmListSubscriberUpload.InvalidFileType;
				return;
			}

			if (FileUploader.FileSize > FileUploader.MaxFileSizeInBytes)
			{
				ResultFailure = GlobalStrings.FileTooLarge;
				return;
			}

			var headers = new List<string>();
			var subscribersToAdd = new List<ListSubscriber>();
			var csvReader = new CSVReader(Request.Files[0].InputStream);
			var fields = csvReader.GetCSVLine();
			headers.AddRange(fields ?? new string[0]);

			// A header matches when it equals emailaddress after hyphens and spaces are removed,
			// as with "E-mail Address". The second line is tried as the header row only when the
			// first line has no match.
			if (headers.All(f => !Regex.Replace(f, @"[\- ]", "").EqualsInvariant("emailaddress")))
			{
				fields = csvReader.GetCSVLine();
				headers.Clear();
				headers.AddRange(fields ?? new string[0]);
				if (headers.All(f => !Regex.Replace(f, @"[\- ]", "").EqualsInvariant("emailaddress")))
				{
					ResultFailure = Strings.DomainAdmin.frmListSubscriberUpload.UnableToImportInvalidFile;
					return;
				}
			}

			try
			{
				while (fields != null)
				{
					fields = csvReader.GetCSVLine();
					if (fields != null)
					{
						var subscriberVals = new Dictionary<string, string>();
						// A row whose field count differs from the header row's aborts the whole
						// import before anything is sent.
						if (fields.Length != headers.Count)
						{
							ResultFailure = Strings.DomainAdmin.frmListSubscriberUpload.UnableToImportInvalidFile;
							return;
						}
						var subscriber = new ListSubscriber();
						for (var x = 0; x < headers.Count; x++)
						{
							subscriberVals.Add(headers[x], fields[x]);
							// The matched email header is rewritten to "emailaddress" so the
							// switch below routes it to EmailAddress; every other column becomes a
							// named SubscriberField value.
							if (Regex.Replace(headers[x], @"[\- ]", "").EqualsInvariant("emailaddress"))
							{
								headers[x] = "emailaddress";
							}
							switch (headers[x].ToLowerInvariant())
							{
								case "emailaddress":
									subscriber.EmailAddress = fields[x];
									break;
								default:
									subscriber.FieldValues.Add(new SubscriberField
									{
										Name = headers[x],
										Value = fields[x]
									});
									break;
							}
						}
						subscribersToAdd.Add(subscriber);
					}
				}
				RemoteWrapper.ImportMailListSubscribers(Global.CurrentUser, subscribersToAdd, _destinationListType, _destinationListID);
			}
			catch (Exception)
			{
				ResultFailure = Strings.DomainAdmin.frmListSubscriberUpload.UnableToImportInvalidFile;
				return;
			}
			ScriptManager.RegisterStartupScript(this, GetType(), "closepopup", "ClosePopup();", true);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			Title = GlobalStrings.UploadList;
			// 5242880 bytes is 5 × 1024 × 1024, shown to the user in megabytes.
			FileUploader.MaxFileSizeInBytes = 5242880;
			FileUploader.MaxFileSizeLabelUnit = EvbeDex.Common.SmartBytesDisplay.ByteUnit.MBytes;
		}
	}
}
