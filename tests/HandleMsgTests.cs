/*
 * Each test builds an SMSGSTRUCT in unmanaged memory and sends its pointer as the LParam of a
 * message to a new ObleMex's handleMsg. It then checks which item fields were filled from the
 * "key&=value" pairs, which are joined by "&:". The tests show that keys match whatever their
 * letter case is, that ID and UserID come back as ints, and that only WM_STRMSG is read.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RENLETO;
using Xunit;

// handleMsg given a message the way a receiving window gets it.
public class HandleMsgTests
{
	static ObleMex.item Receive(int msg, string data)
	{
		// cbData is the string's length plus one, counting a terminating character.
		var s = new ObleMex.SMSGSTRUCT { dwData = (IntPtr)100, cbData = data.Length + 1, lpData = data };
		IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(s));
		// fDeleteOld is false because the block was just allocated and holds no earlier structure
		// to free.
		Marshal.StructureToPtr(s, ptr, false);
		try
		{
			Message m = Message.Create(IntPtr.Zero, msg, IntPtr.Zero, ptr);
			return new ObleMex().handleMsg(ref m);
		}
		finally
		{
			// DestroyStructure frees the unmanaged copy of lpData made by StructureToPtr before
			// the block itself is released, and the finally runs even if handleMsg throws.
			Marshal.DestroyStructure(ptr, typeof(ObleMex.SMSGSTRUCT));
			Marshal.FreeHGlobal(ptr);
		}
	}

	[Fact]
	public void UploadMessageLandsInItsFields()
	{
		var i = Receive(ObleMex.WM_STRMSG, "idtype&=Case&:id&=42&:patientname&=Ann Lee&:userid&=7&:filelocation&=/tmp/a.jpg"
			+ "&:keywords&=knee&:notes&=left&:Description&=scan&:uploadtype&=SONET&:FTPAddress&=files.local&:FTPPort&=21"
			+ "&:FTPUsername&=ann&:FTPProtocol&=sftp&:FTPHome&=/f&:SFTPHome&=/s&:SFTPPPK&=key&:FTPPassword&=pw"
			+ "&:SFTPPPKPassword&=kpw&:FTPSHome&=/fs&:FTPEnableSSL&=true");
		Assert.True(i.Complete);
		Assert.Equal(new object[] { "Case", 42, "Ann Lee", 7, "/tmp/a.jpg", "knee", "left", "scan", "SONET", "files.local", "21",
				"ann", "sftp", "/f", "/s", "key", "pw", "kpw", "/fs", "true" },
			new object[] { i.IDType, i.ID, i.PatientName, i.UserID, i.Location, i.Tags, i.Notes, i.Description, i.UploadType, i.FTPAddress, i.FTPPort,
				i.FTPUsername, i.FTPProtocol, i.FTPHome, i.SFTPHome, i.SFTPPPK, i.FTPPassword, i.SFTPPPKPassword, i.FTPSHome, i.FTPEnableSSL });
	}

	[Fact]
	public void OtherMessageIsNotRead()
	{
		// Any message number other than WM_STRMSG leaves the item empty, with Complete false.
		var i = Receive(0x0400, "idtype&=Case&:id&=42");
		Assert.False(i.Complete);
		Assert.Null(i.IDType);
		Assert.Equal(0, i.ID);
	}

	[Fact]
	public void UnknownKeysAreIgnoredDoubledSeparatorSkippedAndLastValueKept()
	{
		// The doubled "&:" gives an empty pair that is skipped, colour matches no field, and notes
		// appears twice, so its second value wins.
		var i = Receive(ObleMex.WM_STRMSG, "notes&=first&:&:colour&=red&:notes&=second");
		Assert.True(i.Complete);
		Assert.Equal("second", i.Notes);
	}

	[Fact]
	public void EmptyValueLeavesItsFieldUnsetAndTheRestIsRead()
	{
		var i = Receive(ObleMex.WM_STRMSG, "IdType&=Case&:Id&=42&:PatientName&=&:UserID&=7&:ftpprotocol&=");
		Assert.True(i.Complete);
		Assert.Null(i.PatientName);
		Assert.Null(i.FTPProtocol);
		Assert.Equal("Case", i.IDType);
		Assert.Equal(42, i.ID);
		Assert.Equal(7, i.UserID);
	}
}
