/*
 * Collects recipients for one domain, fixed by the first recipient added, and walks them with an
 * index. AddRecipient refuses other domains unless the batch came from the string-taking
 * constructor, which accepts any. CurrentRecipient is null once MoveNext passes the end.
 */
using System;
using System.Collections;

namespace EvbeDex.ZallaLio.SmtpClient
{
	public class RecipientBatch
	{
		private ArrayList recipientList = new ArrayList();
		public string Domain
		{
			get
			{
				return domain;
			}
		}
		
		private int index = 0;
		private bool useGateway = false;
		private string domain = "";
		
		public RecipientBatch()
		{}
		
		public Recipient CurrentRecipient
		{
			get
			{
				if (index < recipientList.Count)
					return (Recipient)recipientList[index];
				return null;
			}
		}
		
		public bool Finished
		{
			get
			{
				return index >= recipientList.Count;
			}
		}

		public RecipientBatch(string gatewayAddress)
		{
			useGateway = true;
		}

		public bool AddRecipient(Recipient recipient)
		{
			if (domain.Length == 0)
				domain = recipient.Domain;

			if (useGateway || domain == recipient.Domain)
			{
				recipientList.Add(recipient);
				return true;
			}
				
			return false;
		}

		public bool MoveNext()
		{
			return ++index < recipientList.Count;
		}
	}
}
