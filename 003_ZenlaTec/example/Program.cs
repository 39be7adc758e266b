using System;
using ZenlaTec;

namespace ZenlaTecExample
{
	// Reads a Wii remote as a caller of the library would: its control index, then one report.
	static class Program
	{
		static void Main(string[] args)
		{
			WiiMote mote = new WiiMote();
			Console.WriteLine("control index: " + mote.ControlIndex());

			tButtonStatus buttons = new tButtonStatus();
			buttons.mA = true;
			buttons.mHome = true;
			Console.WriteLine("buttons: A=" + buttons.mA + " B=" + buttons.mB + " 1=" + buttons.m1 +
				" 2=" + buttons.m2 + " Plus=" + buttons.mPlus + " Minus=" + buttons.mMinus +
				" Home=" + buttons.mHome + " Up=" + buttons.mUp + " Down=" + buttons.mDown +
				" Left=" + buttons.mLeft + " Right=" + buttons.mRight);
		}
	}
}
