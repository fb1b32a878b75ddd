/*
 * Three enumerations whose members take implicit values counting up from zero.
 */
namespace weldavia.SL.HPC71
{
	public enum JCOLOR
	{
		/// <summary>
		/// Being zero, JC_UNKNOWN is the default value of any unassigned JCOLOR.
		/// </summary>
		JC_UNKNOWN,
		JC_GRAY,
		JC_RGB,
		JC_BGR,
		JC_YCBCR,
		JC_CMYK,
		JC_YCCK,
		JC_BGRA,
		JC_RGBA
	}

	public enum JDD
	{
		JD_1_1,
		JD_1_2,
		JD_1_4,
		JD_1_8
	}

	public enum JSS
	{
		JS_444,
		JS_422,
		JS_244,
		JS_411,
		JS_OTHER
	}
}
