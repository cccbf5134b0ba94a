/*
 * Holds one account's string fields, writes them as a single XML item element, and defines
 * equality by the account, usekey and qsname fields together. GetHashCode combines the same three
 * fields, so instances that compare equal also hash alike. The == and != operators deal with nulls
 * first and then defer to Equals.
 */
using System;
using System.Security;

public class AccountInfo
{
	/// <summary>
	/// Account, accounttype and cursel have private setters, so only the thirteen-argument
	/// constructor can set them; the other fields are public and can be written at any time.
	/// </summary>
	public string account { get; private set; } = string.Empty;
	public string accounttype { get; private set; } = string.Empty;

	public string cursel { get; private set; } = string.Empty;
	public string drawsel = string.Empty;
	public string lastsel = string.Empty;
	public string pwd = string.Empty;
	public string qsid = string.Empty;
	public string qsname = string.Empty;
	public string rzrqtype = string.Empty;
	public string status = string.Empty;
	public string usekey = string.Empty;
	public string username = string.Empty;
	public string yybrid = string.Empty;
	// The names the trade client's callers read the same fields under.
	public string Cursel => cursel;
	public string Status => status;
	public string Qsid => qsid;
	public string Qsname => qsname;
	public string Username => username;
	public string Rzrqtype => rzrqtype;

	public AccountInfo()
	{
	}

	public AccountInfo(string _account,
		string _accounttype,
		string _cursel,
		string _drawsel,
		string _lastsel,
		string _pwd,
		string _qsid,
		string _qsname,
		string _rzrqtype,
		string _status,
		string _usekey,
		string _username,
		string _yybrid)
	{
		account = _account;
		accounttype = _accounttype;
		cursel = _cursel;
		drawsel = _drawsel;
		lastsel = _lastsel;
		pwd = _pwd;
		qsid = _qsid;
		qsname = _qsname;
		rzrqtype = _rzrqtype;
		status = _status;
		usekey = _usekey;
		username = _username;
		yybrid = _yybrid;
	}

	public string GetAccountStringXml()
	{
		// Builds a single self-closing item element with a fixed attribute order, placing each
		// field's escaped value inside its quotes.
		return "<item account=\"" + SecurityElement.Escape(account) + "\" accounttype=\""
			+ SecurityElement.Escape(accounttype) + "\" cursel=\""
			+ SecurityElement.Escape(cursel) + "\" drawsel = \"" + SecurityElement.Escape(drawsel) + "\" lastsel =\"" +
			SecurityElement.Escape(lastsel) + "\" pwd=\"" + SecurityElement.Escape(pwd)
			+ "\" qsid=\"" + SecurityElement.Escape(qsid)
			+ "\" qsname=\"" + SecurityElement.Escape(qsname) + "\" rzrqtype=\""
			+ SecurityElement.Escape(rzrqtype) + "\" status=\"" + SecurityElement.Escape(status) + "\" usekey=\"" +
			SecurityElement.Escape(usekey) + "\" username=\"" + SecurityElement.Escape(username) + "\" yybrid=\"" + SecurityElement.Escape(yybrid) + "\"/>";
	}

	public override int GetHashCode()
	{
		unchecked
		{
			// The hash starts at 17 and multiplies by 31 before adding each field's hash. The
			// unchecked block makes overflow wrap instead of throwing. A null field hashes the
			// same as an empty string.
			int hash = 17;
			hash = hash * 31 + (account ?? string.Empty).GetHashCode();
			hash = hash * 31 + (usekey ?? string.Empty).GetHashCode();
			hash = hash * 31 + (qsname ?? string.Empty).GetHashCode();
			return hash;
		}
	}

	public override bool Equals(Object obj)
	{
		// A null argument or one of another type fails this test and yields false. Fields such as
		// pwd or status are ignored, so two instances that differ only there are equal.
		if (obj is AccountInfo)
		{
			var info = (AccountInfo)obj;
			return account == info.account && usekey == info.usekey && qsname == info.qsname;
		}
		else
		{
			return false;
		}
	}

	public static bool operator ==(AccountInfo left, AccountInfo right)
	{
		// The is-null tests keep this operator from calling itself. Two nulls are equal, and
		// exactly one null is not.
		if (!(left is null) && !(right is null))
		{
			return left.Equals(right);
		}
		else if (left is null && right is null)
		{
			return true;
		}
		return false;
	}

	public static bool operator !=(AccountInfo left, AccountInfo right)
	{
		return !(left == right);
	}
}
