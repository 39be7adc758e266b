/*
 * Declares controller report and vector types that only hold public fields, plus a controller
 * class exposing a read-only index; being classes, these objects are shared by reference when
 * assigned or passed.
 */
using System;

namespace ZenlaTec
{
	#region Structures

	public class tExpansionReport
	{
		public Boolean mAttachmentPluggedIn;
		public Boolean mIREnabled;
		public Boolean mSpeakerEnabled;
		public Boolean mLED1On;
		public Boolean mLED2On;
		public Boolean mLED3On;
		public Boolean mLED4On;
		public Byte mBatteryLevel;
	};

	public class tButtonStatus
	{
		public Boolean mA;
		public Boolean mB;
		public Boolean m1;
		public Boolean m2;
		public Boolean mPlus;
		public Boolean mMinus;
		public Boolean mHome;
		public Boolean mUp;
		public Boolean mDown;
		public Boolean mLeft;
		public Boolean mRight;
	};

	public class tMotionReport
	{
		public Byte mX;
		public Byte mY;
		public Byte mZ;
	};

	public class tChuckReport
	{
		public Byte mStickX;
		public Byte mStickY;
		public Byte mAccelX;
		public Byte mAccelY;
		public Byte mAccelZ;
		public Boolean mButtonC;
		public Boolean mButtonZ;
	};

	/// <summary>
	/// Holds two points side by side, each with 16-bit coordinates, a byte size and a found flag.
	/// </summary>
	public class tIRReport
	{
		public UInt16 mP1X;
		public UInt16 mP1Y;
		public UInt16 mP2X;
		public UInt16 mP2Y;

		public Byte mP1Size;
		public Byte mP2Size;

		public Boolean mP1Found;
		public Boolean mP2Found;
	};

	#endregion

	#region Vectors

	/// <summary>
	/// Single-precision vector holders; fields default to 0.
	/// </summary>
	public class tVector2
	{
		public System.Single X, Y;
	};

	public class tVector3
	{
		public System.Single X, Y, Z;
	};

	#endregion

	public class WiiMote
	{
		private Int32 controlIndex;
		private System.Boolean vibrating;

		/// <summary>
		/// The class never assigns controlIndex, so this returns 0.
		/// </summary>
		public Int32 ControlIndex()
		{
			return controlIndex;
		}
	}
}
