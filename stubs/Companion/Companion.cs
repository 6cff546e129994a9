using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using RENLETO;

/// <summary>
/// Stand-in for the companion tools that ObleMex starts or finds (upload manager, media manager,
/// home unit, Cisco Jabber) and for any program that sendAppParams starts. Its title follows its
/// exe's name. It takes what stubs/user32 hands over, passes it through its WndProc to
/// ObleMex.handleMsg, and logs its start and each message to &lt;exe name&gt;.log beside the exe.
/// </summary>
class Companion : Form
{
	static readonly string Exe = Assembly.GetEntryAssembly().Location;
	readonly string[] args;
	readonly ObleMex oble = new ObleMex();
	readonly Timer poll = new Timer { Interval = 100 };

	Companion(string[] args)
	{
		this.args = args;
		string name = Path.GetFileNameWithoutExtension(Exe);
		string title = name == "Uploadmanager" ? "UPLOADMANAGER" : name == "MManager" ? "MMANAGER"
			: name == "SOHomeUnit" ? "HOMEUNIT" : name == "CiscoJabber" ? "JABBER" : null;
		Text = title == null ? name
			: (string)typeof(ObleMex).GetField(title, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
		poll.Tick += delegate { Receive(); };
	}

	string Inbox
	{
		get { return Path.Combine(Path.GetTempPath(), "user32-" + Environment.GetEnvironmentVariable("DISPLAY") + "-" + Text + ".msg"); }
	}

	static void Log(string line)
	{
		Console.WriteLine(line);
		File.AppendAllText(Path.ChangeExtension(Exe, ".log"), line + Environment.NewLine);
	}

	protected override void OnShown(EventArgs e)
	{
		base.OnShown(e);
		Log("started: " + string.Join(" ", args));
		poll.Start();
	}

	void Receive()
	{
		if (!File.Exists(Inbox)) return;
		byte[] data = File.ReadAllBytes(Inbox);
		var s = new ObleMex.SMSGSTRUCT { dwData = (IntPtr)100, cbData = data.Length + 1, lpData = Encoding.UTF8.GetString(data) };
		IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(s));
		Marshal.StructureToPtr(s, ptr, false);
		Message m = Message.Create(Handle, ObleMex.WM_STRMSG, IntPtr.Zero, ptr);
		WndProc(ref m);
		Marshal.DestroyStructure(ptr, typeof(ObleMex.SMSGSTRUCT));
		Marshal.FreeHGlobal(ptr);
		File.Delete(Inbox);
	}

	protected override void WndProc(ref Message m)
	{
		if (m.Msg != ObleMex.WM_STRMSG)
		{
			base.WndProc(ref m);
			return;
		}
		ObleMex.item i = oble.handleMsg(ref m);
		string line = "received: " + ((ObleMex.SMSGSTRUCT)m.GetLParam(typeof(ObleMex.SMSGSTRUCT))).lpData + " ->";
		foreach (FieldInfo f in typeof(ObleMex.item).GetFields())
		{
			object v = f.GetValue(i);
			if (v != null && !v.Equals(0) && !v.Equals(false)) line += " " + f.Name + "=" + v;
		}
		Log(line);
	}

	[STAThread]
	static void Main(string[] args)
	{
		Application.Run(new Companion(args));
	}
}
