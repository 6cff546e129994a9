/*
 * Each ObleMex job is run against companion exes that sit beside the test assembly, and each test
 * then reads the log the companion writes: one "started:" line at launch and one "received:" line
 * for each message. Jobs that look up a tool by its file name run through AsProgram in a separate
 * AppDomain, which hands its result back with SetData. The tests share that directory, so each one
 * first deletes the log it will read.
 */
using System;
using System.IO;
using System.Threading;
using RENLETO;
using Xunit;

// Each job end to end, through the stand-ins of stubs/, reading the companion's log.
public class JobTests
{
	static readonly string Dir = Path.GetDirectoryName(typeof(JobTests).Assembly.Location);

	// ObleMex puts a tool's file name right after the domain's BaseDirectory, which ends with a
	// separator in a program but not in the domain that xunit makes: the job runs in one like a program's.
	static object AsProgram(CrossAppDomainDelegate job)
	{
		AppDomain domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = Dir + Path.DirectorySeparatorChar });
		// DoCallBack runs the job inside the new domain, so Result's SetData stores into that
		// domain, and GetData reads it back from there; the lambdas capture no locals, which keeps
		// the delegate passable across domains.
		domain.DoCallBack(job);
		return domain.GetData("result");
	}

	static void Result(object value)
	{
		AppDomain.CurrentDomain.SetData("result", value);
	}

	// The companion under another name, so that a test starts its own.
	static string Copy(string name)
	{
		string exe = Path.Combine(Dir, name);
		// Overwriting lets a rerun replace an earlier copy.
		File.Copy(Path.Combine(Dir, "CiscoJabber.exe"), exe, true);
		return exe;
	}

	static string FreshLog(string exe)
	{
		// The name may hold a subfolder, as "Home Unit/SOHomeUnit.exe" does, and ChangeExtension
		// keeps the log beside that exe, where Companion writes it.
		string log = Path.ChangeExtension(Path.Combine(Dir, exe), ".log");
		File.Delete(log);
		return log;
	}

	// The log's lines once it has at least count of them, or after 10 seconds.
	static string[] LogLines(string log, int count)
	{
		// 100 tries of 100 ms give the 10 seconds; if the log never appears, ReadAllLines throws
		// and the test fails.
		for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < count); i++) Thread.Sleep(100);
		return File.ReadAllLines(log);
	}

	[Fact]
	public void QueueFileSendsTheGivenFieldsAndTheDefaultUploadType()
	{
		string log = FreshLog("Uploadmanager.exe");
		Assert.Equal(true, AsProgram(() => Result(new ObleMex().queueFile("/tmp/a.jpg", "Case", 42, "Ann Lee", "knee", "", "", "7",
			"", "files.local", "", "", "", "", "", "", "", "", "", ""))));
		// Empty arguments are left out of the message, uploadtype SONET is added though none was
		// given, and the log lists only fields that are not null, zero or false.
		Assert.Equal(new[] { "started: ", "received: idtype&=Case&:id&=42&:patientname&=Ann Lee&:userid&=7&:filelocation&=/tmp/a.jpg"
			+ "&:keywords&=knee&:uploadtype&=SONET&:FTPAddress&=files.local -> IDType=Case ID=42 Location=/tmp/a.jpg PatientName=Ann Lee"
			+ " Complete=True Tags=knee UserID=7 UploadType=SONET FTPAddress=files.local" }, LogLines(log, 2));
	}

	[Fact]
	public void MManagerStartsOnceAndTakesAnEmptyPatientName()
	{
		string log = FreshLog("MManager.exe");
		Assert.Equal(true, AsProgram(() => Result(new ObleMex().sendMManagerParams("Case", 42, "", "7"))));
		// The second call arrives as a message, so the log holds one "started" line, and the empty
		// PatientName sent earlier leaves that field unset.
		Assert.Equal(true, AsProgram(() => Result(new ObleMex().sendMManagerParams("Case", 43, "Ann Lee", "7"))));
		Assert.Equal(new[] { "started: ",
			"received: IdType&=Case&:Id&=42&:PatientName&=&:UserID&=7 -> IDType=Case ID=42 Complete=True UserID=7",
			"received: IdType&=Case&:Id&=43&:PatientName&=Ann Lee&:UserID&=7 -> IDType=Case ID=43 PatientName=Ann Lee Complete=True UserID=7" },
			LogLines(log, 3));
	}

	[Fact]
	public void HomeUnitStartsWithTheValuesThenGetsThemByMessage()
	{
		string log = FreshLog("Home Unit/SOHomeUnit.exe");
		Assert.Equal(true, AsProgram(() => Result(new ObleMex().sendHomeUnitParams("ent", "5", "enc", "Ann", "42", "http://x", "100"))));
		// On the first call the values reach the new process as its argument rather than as a
		// message.
		Assert.Equal("started: EnterpriseUser&=ent&:EnterpriseUserID&=5&:PatientName&=Ann&:PatientId&=42&:Webaddress&=http://x"
			+ "&:EnterpriseEncPass&=enc&:wZoom&=100", LogLines(log, 1)[0]);
		// With the home unit already running, the same values now arrive by message, and the log
		// shows only PatientName among the sent keys.
		Assert.Equal(true, AsProgram(() => Result(new ObleMex().sendHomeUnitParams("ent", "5", "enc", "Bo", "43", "http://x", "100"))));
		Assert.Equal("received: EnterpriseUser&=ent&:EnterpriseUserID&=5&:PatientName&=Bo&:PatientId&=43&:Webaddress&=http://x"
			+ "&:EnterpriseEncPass&=enc&:wZoom&=100 -> PatientName=Bo Complete=True", LogLines(log, 2)[1]);
	}

	[Fact]
	public void AppGetsItsParamsAndAMissingWindowGivesFalse()
	{
		string exe = Copy("Sketch.exe"), log = FreshLog("Sketch.exe");
		// Called directly, not through AsProgram, because the exe is given by its full path.
		Assert.True(new ObleMex().sendAppParams(exe, "Sketch", "PatientName&=Ann", true));
		Assert.Equal(new[] { "started: ", "received: PatientName&=Ann -> PatientName=Ann Complete=True" }, LogLines(log, 2));
		// /bin/true opens no window, so no window has the title and the call returns false.
		Assert.False(new ObleMex().sendAppParams("/bin/true", "No window has this title", "", false));
	}

	[Fact]
	public void JabberIsStartedAndFound()
	{
		string log = FreshLog("CiscoJabber.exe");
		Assert.True(new ObleMex().sendJabberParams(Path.Combine(Dir, "CiscoJabber.exe")));
		Assert.Equal(new[] { "started: " }, LogLines(log, 1));
	}

	[Fact]
	public void WindowIsFoundByItsTitleAndBroughtToFront()
	{
		var oble = new ObleMex();
		Assert.True(oble.sendAppParams(Copy("Front.exe"), "Front", "", false));
		// A null first argument leaves the window to be matched by its title alone.
		int hWnd = oble.getWindowId(null, "Front");
		Assert.NotEqual(0, hWnd);
		Assert.True(oble.bringAppToFront(hWnd));
		Assert.Equal(0, oble.getWindowId(null, "No window has this title"));
	}
}
