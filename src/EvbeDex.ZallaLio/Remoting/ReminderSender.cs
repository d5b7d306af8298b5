namespace EvbeDex.ZallaLio.Remoting;
using System;
using System.Threading;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Events;

/// <summary>
/// Class for ZallaLio Reminders.
/// </summary>
public class ReminderSender
{
	/// <summary>
	/// Thread it uses
	/// </summary>
	public Thread thread;

	/// <summary>
	/// The Recipient type
	/// </summary>
	public string recipientType;

	/// <summary>
	/// The recipient
	/// </summary>
	public string recipient;

	/// <summary>
	/// The message subject
	/// </summary>
	public string subject;

	/// <summary>
	/// The message
	/// </summary>
	public string message;

	/// <summary>
	/// Constructor
	/// </summary>
	public ReminderSender(string recipientType, string recipient, string subject, string message)
	{
		this.recipientType = recipientType;
		this.recipient = recipient;
		this.subject = subject;
		this.message = message;

		ThreadStart reminderThread;

		// The recipient type is compared case-insensitively. A null type throws here, in the
		// constructor.
		switch (recipientType.ToLowerInvariant())
		{
			case "email":
				reminderThread = new ThreadStart(SendToUser);
				break;
			case "domain":
				reminderThread = new ThreadStart(SendToDomain);
				break;
			case "allusers":
				reminderThread = new ThreadStart(SendToAllUsers);
				break;
			case "alldomainadmins":
				reminderThread = new ThreadStart(SendToAllDomainAdmins);
				break;
			// An unknown recipient type starts no thread and leaves thread null.
			default:
				return;
		}

		thread = new Thread(reminderThread);
		// As a background thread it does not keep the process alive, so a reminder still running
		// at shutdown is cut off.
		thread.IsBackground = true;
		thread.Priority = ThreadPriority.Lowest;
		// The thread starts inside the constructor, so the fields above must be assigned before
		// this point.
		thread.Start();
	}

	/// <summary>
	/// Method for sending a notification to all users.
	/// </summary>
	public void SendToAllUsers()
	{
		// Any exception ends the run silently. Recipients already saved keep the alert, and the
		// rest get none.
		try
		{
			foreach (var d in Mailman.Get().DomainsArr)
			{
				foreach (var u in d.UsersArr)
				{
					// The alert time is set before the item is added, and each user is saved
					// separately.
					u.Settings.popupAlertTimeUTC = DateTime.UtcNow;
					u.Settings.popupAlerts.Add(new PopupAlertItem(subject, message, DateTime.UtcNow));
					u.Save();
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Method for sending a reminder to all domain admins
	/// </summary>
	public void SendToAllDomainAdmins()
	{
		try
		{
			foreach (var d in Mailman.Get().DomainsArr)
			{
				d.settings.popupAlertTimeUTC = DateTime.UtcNow;
				d.settings.popupAlerts.Add(new PopupAlertItem(subject, message, DateTime.UtcNow));
				// Domain admin alerts are kept on the domain settings, one entry per domain.
				d.SaveSettings();
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Method for sending a notification to users in a domain
	/// </summary>
	public void SendToDomain()
	{
		try
		{
			MailStore.Domain d;
			// If the domain is not found, nothing is sent.
			if (Mailman.Get().GetDomain(recipient, out d))
			{
				foreach (var u in d.UsersArr)
				{
					u.Settings.popupAlertTimeUTC = DateTime.UtcNow;
					u.Settings.popupAlerts.Add(new PopupAlertItem(subject, message, DateTime.UtcNow));
					u.Save();
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Method for sending a notification to a user
	/// </summary>
	public void SendToUser()
	{
		try
		{
			User u;
			// If the user is not found, nothing is sent.
			if (Mailman.Get().GetUser(recipient, out u))
			{
				u.Settings.popupAlertTimeUTC = DateTime.UtcNow;
				u.Settings.popupAlerts.Add(new PopupAlertItem(subject, message, DateTime.UtcNow));
				u.Save();
			}
		}
		catch (Exception)
		{
		}
	}
}
