using System;
using RENLETO;

// Calls the one ObleMex job that the first argument names, with the remaining arguments in that
// method's own parameter order, and prints what it returned.
class Example
{
	static void Main(string[] a)
	{
		var oble = new ObleMex();
		switch (a[0])
		{
			case "homeunit":
				Console.WriteLine(oble.sendHomeUnitParams(a[1], a[2], a[3], a[4], a[5], a[6], a[7]));
				break;
			case "mmanager":
				Console.WriteLine(oble.sendMManagerParams(a[1], Int32.Parse(a[2]), a[3], a[4]));
				break;
			case "app":
				Console.WriteLine(oble.sendAppParams(a[1], a[2], a[3], Boolean.Parse(a[4])));
				break;
			case "jabber":
				Console.WriteLine(oble.sendJabberParams(a[1]));
				break;
			case "queue":
				Console.WriteLine(oble.queueFile(a[1], a[2], Int32.Parse(a[3]), a[4], a[5], a[6], a[7], a[8], a[9], a[10],
					a[11], a[12], a[13], a[14], a[15], a[16], a[17], a[18], a[19], a[20]));
				break;
			case "window":
				Console.WriteLine(oble.getWindowId(a[1] == "" ? null : a[1], a[2]));
				break;
			case "front":
				Console.WriteLine(oble.bringAppToFront(Int32.Parse(a[1])));
				break;
		}
	}
}
