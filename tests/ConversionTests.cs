/*
 * These tests drive Module1's static unit conversions through the selector fields dbd, dai, dbh,
 * dbq and dbs. Those fields are global state read by the routines, so any test that sets them
 * saves a tuple first and restores it in finally. Each routine maps a stored integer code to a
 * displayed value or back, and the expected numbers pin down rounding, clamping and the -32768 or
 * 255 markers returned for missing or out-of-range input. The last test reads bit fields of an id
 * word through a pointer cast.
 */
using Xunit;
using static Module1;
using static WatchLinkWeatLinkService.Module1;

public unsafe class ConversionTests
{
	/// <summary>
	/// The check is inclusive at both ends. The default 1e-3 absorbs float error when a float
	/// result is compared with a decimal literal.
	/// </summary>
	static void Near(double expected, double actual, double tolerance = 1e-3) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

	// Job 1: a record's stored codes shown under the selectors, and stored back.
	[Fact]
	public void StoredReadingsFollowTheSelectorsBothWays()
	{
		// Saving before any assignment means a failed assertion still leaves the selectors as they
		// were for later tests.
		var saved = (dbd, dai, dbh, dbq, dbs);
		try
		{
			// With every selector at zero, 720 tenths reads as 72. fbr scales 100 to 328 and fbs
			// scales it back, with the sign carried through for negative input.
			dbd = dai = dbh = dbq = dbs = 0;
			Near(72, fbe(720, false));
			Assert.Equal(328, fbr(100, false));
			Assert.Equal(100, fbs(328, false));
			Assert.Equal(-328, fbr(-100, false));
			Assert.Equal(-100, fbs(-328, false));
			// With dbd set to 1, 720 tenths of 72 °F reads as (72 - 32) × 5 / 9 = 22.222. Passing
			// true ignores the selector and yields 72. fbg converts a difference, so 9 becomes 5
			// with no offset.
			dbd = 1; dbs = 1;
			Near(22.222, fbe(720, false));
			Near(72, fbe(720, true));
			Near(100, fbe(212f));
			Near(5, fbg(9f));
			Near(212, fbn(100f));
			// 22.2 °C is 71.96 °F, which is 719.6 tenths and rounds to 720. The byte form adds 90,
			// giving 161.96 and then 162. fbf removes the 90 again, giving 72 °F or 22.222 °C.
			Assert.Equal(720, fbh(22.2f, false));
			Assert.Equal(162, fbi(22.2f, false));
			Near(22.222, fbf(162, false));
			Near(72, fbf(162, true));
			// dbs set to 1 makes fbr and fbs return their input unchanged.
			Assert.Equal(100, fbr(100, false));
			Assert.Equal(100, fbs(100, false));
			Assert.Equal(100, fbr(100, true));
			// Half away from zero; the +90 byte code and its clamps.
			Assert.Equal(3, fbh(0.25f, true));
			// 0.25 is 2.5 tenths and rounds to 3, and -0.25 rounds to -3. -90 is the lowest byte
			// code, at 0. -91 falls below it and 166 would give 256, so both become 255.
			Assert.Equal(-3, fbh(-0.25f, true));
			Assert.Equal(0, fbi(-90f, true));
			Assert.Equal(85, fbi(-5f, true));
			Assert.Equal(255, fbi(-91f, true));
			Assert.Equal(255, fbi(166f, true));
		}
		finally { (dbd, dai, dbh, dbq, dbs) = saved; }
	}

	[Fact]
	public void SpeedAndBarometerUnderEverySelectorValue()
	{
		// Only dai and dbh change here, so only they are saved.
		var saved = (dai, dbh);
		try
		{
			// 10 mph in mph, knots, km/h and m/s; 29.92 inHg in in, mm, mb and hPa.
			double[] speed = { 10, 100 / 11.5, 16.09344, 4.4704 };
			// 29.92 inHg is stored as 29920 thousandths, and each entry is that pressure in the
			// unit chosen by index i.
			double[] bar = { 29.92, 759.968, 1013.2109, 1013.2109 };
			for (int i = 0; i < 4; i++)
			{
				// The same index selects both speed and barometer units. Speed is stored as tenths
				// for fbt and fbv, and as whole units for fbu and fbw.
				dai = dbh = i;
				Near(speed[i], fbt(100, false));
				Near(speed[i], fbu(10, false));
				Near(speed[i], fbt(10f));
				Assert.Equal(100, fbv((float)speed[i], false));
				Assert.Equal(10, fbw((float)speed[i], false));
				Near(bar[i], fbc(29920, false));
				Near(bar[i], fbc(29.92f));
				Assert.Equal(29920, fbd((float)bar[i], false));
			}
			// The selectors are still at 3 here, yet passing true gives mph and inHg.
			Near(10, fbt(100, true));
			Near(29.92, fbc(29920, true));
			// Negative speed gives -32768 in the tenths form but 0 in the byte form. A byte speed
			// above range gives 255, and a pressure of 40 or -1 gives the missing marker.
			Assert.Equal(-32768, fbv(-1f, false));
			Assert.Equal(0, fbw(-1f, false));
			Assert.Equal(255, fbw(300f, true));
			Assert.Equal(-32768, fbd(40f, true));
			Assert.Equal(-32768, fbd(-1f, true));
		}
		finally { (dai, dbh) = saved; }
	}

	[Fact]
	public void MissingMarkersPassThroughAndRangesAreGuarded()
	{
		// Both 32767 and -32768 read as missing, as does the byte 255. For the barometer, a code
		// of 15999 already counts as missing.
		Assert.Equal(-32768f, fbe(32767, false));
		Assert.Equal(-32768f, fbe(-32768, true));
		Assert.Equal(-32768f, fbe(-32768f));
		Assert.Equal(-32768f, fbg(32767f));
		Assert.Equal(-32768, fbh(-32768f, true));
		Assert.Equal(255, fbi(32767f, true));
		Assert.Equal(-32768f, fbf(255, true));
		Assert.Equal(-32768f, fbt(-32768, true));
		Assert.Equal(-32768f, fbt(-32768f));
		Assert.Equal(-32768f, fbu(255, true));
		Assert.Equal(-32768f, fbc(15999, true));
		Assert.Equal(-32768f, fbc(32767, true));
		Assert.Equal(-32768f, fbc(32767f));
		Assert.Equal(-32768, fbd(-32768f, true));
		// Humidity and other percent/tenths fields.
		Near(55.6, fbj(556));
		Assert.Equal(-32768f, fbj(-32768));
		Assert.Equal(42f, fbk(42));
		Assert.Equal(-32768f, fbk(255));
		Assert.Equal(556, fbl(55.56f));
		Assert.Equal(555, fbl(55.54f));
		Assert.Equal(-32768, fbl(100.5f));
		Assert.Equal(-32768, fbl(-0.5f));
		// The whole-percent byte rounds 55.5 up to 56 and marks -1 with 255.
		Assert.Equal(56, fbm(55.5f));
		Assert.Equal(255, fbm(-1f));
		// The tenths-in-a-byte field accepts 16 as 160, but 16.1 already gives 255.
		Near(16, fbp(160));
		Assert.Equal(-32768f, fbp(255));
		Assert.Equal(160, fbq(16f));
		Assert.Equal(255, fbq(16.1f));
	}

	[Fact]
	public void RainClicksRatesAndCodesRoundTrip()
	{
		var saved = dbq;
		try
		{
			// 10 clicks of each type, in inches (dbq 0) and millimetres (dbq 1).
			double[][] rain = { new[] { 1.0, 0.1, 2 / 25.4, 10 / 25.4, 0.1, 2 / 25.4 }, new[] { 25.4, 2.54, 2.0, 10.0, 2.54, 2.0 } };
			// A rate of 10 of types 0, 1, 2, 3 and 6.
			sbyte[] rateType = { 0, 1, 2, 3, 6 };
			double[][] rate = { new[] { 1.0, 0.1, 2 / 25.4, 10 / 25.4, 1 / 25.4 }, new[] { 25.4, 2.54, 2.0, 10.0, 1.0 } };
			// dbq is the loop variable itself, so the loop sets the rain unit directly, and
			// finally restores it.
			for (dbq = 0; dbq < 2; dbq++)
			{
				// From the expected arrays, 10 clicks of types 0..5 are 1 in, 0.1 in, 2 mm, 10 mm,
				// 0.1 in and 2 mm. fcb turns each amount back into 10 clicks.
				for (sbyte t = 0; t < 6; t++)
				{
					Near(rain[dbq][t], fbx(10, t, false), 1e-5);
					Assert.Equal(10, fcb((float)rain[dbq][t], t));
				}
				// Rate type 6 has no rain-total entry. Ten of it are 1 mm.
				for (int i = 0; i < 5; i++)
				{
					Near(rate[dbq][i], fca(10, rateType[i], false), 1e-5);
					Assert.Equal(10, fcd((float)rate[dbq][i], rateType[i]));
				}
			}
			// Under millimetres, true still returns inches. The code 4221 is 0x107D, which is type
			// 1 with 125 clicks: 1.25 in or 31.75 mm. fcc(2f) chooses 10 clicks of 0.2 mm, which
			// is 0x200A or 8202.
			dbq = 1;
			Near(0.1, fbx(10, 1, true));
			Near(1.0, fca(10, 0, true));
			Near(31.75, fby(4221, false));
			Near(1.25, fby(4221, true));
			Near(25.4, fby(1f));
			Near(25.4, fca(1f));
			Assert.Equal(8202, fcc(2f));
			dbq = 0;
			Near(1.0, fby(1f));
			Assert.Equal(4221, fcc(1.25f));
			// fbx has no type 6, and a code of 32768 reads as missing. fcb returns 0 for type 7,
			// and fcc returns 32768 for a missing amount.
			Assert.Equal(-32768f, fbx(10, 6, true));
			Assert.Equal(-32768f, fbx(32768, 1, true));
			Assert.Equal(-32768f, fby(32768, true));
			Assert.Equal(-32768f, fby(-32768f));
			Assert.Equal(-32768f, fca(-32768f));
			Assert.Equal(-32768f, fca(-32768, 1, true));
			Assert.Equal(0, fcb(1f, 7));
			Assert.Equal(32768, fcc(-32768f));
			// Negative, missing and 500-sized rates all give -32768.
			Assert.Equal(-32768, fcd(-1f, 1));
			Assert.Equal(-32768, fcd(-32768f, 1));
			Assert.Equal(-32768, fcd(500f, 1));
			// Code = type << 12 | clicks.
			Assert.Equal(1, fbz(4221));
			Assert.Equal(5, fbz(0x5000));
			Assert.Equal(0, fbz(32768));
			// 4095 clicks fit the low 12 bits, giving 0x6FFF. 4096 clicks, negative clicks and
			// types outside 0..6 give 32768.
			Assert.Equal(4221, fcc(125, 1));
			Assert.Equal(0x6FFF, fcc(4095, 6));
			Assert.Equal(32768, fcc(4096, 1));
			Assert.Equal(32768, fcc(-1, 1));
			Assert.Equal(32768, fcc(1, 7));
			Assert.Equal(32768, fcc(1, -1));
		}
		finally { dbq = saved; }
	}

	[Fact]
	public void SoilMoistureCorrectionClampsTemperatureAndResult()
	{
		// Quartic in the moisture times (175 - t) / 100, then 0.068 p² + 5.2225 p + 2.3758.
		Near(129.5366, fbo(100, 50));
		// A lower temperature raises the factor (175 - t) / 100 and a higher one lowers it.
		Near(194.7801, fbo(100, -10));
		Near(23.6996, fbo(100, 200));
		// Moisture 0 and 200 come back unchanged. So does temperature 75, whose factor is exactly
		// 1, and so do the two temperature markers. A missing moisture gives -32768.
		Assert.Equal(200f, fbo(200, 0));
		Assert.Equal(0f, fbo(0, 0));
		Assert.Equal(100f, fbo(100, 75));
		Assert.Equal(100f, fbo(100, -32768));
		Assert.Equal(100f, fbo(100, 32767));
		Assert.Equal(-32768f, fbo(-32768, 50));
		Assert.Equal(-32768f, fbo(32767, 50));
	}

	[Fact]
	public void DewPointAirDensityAndThswTerms()
	{
		// The THSW calls write these globals, so all of them are saved.
		var saved = (dav, sinDecl, cosDecl, sinLat, cosLat, sinLatDecl, cosLatDecl, latitudeTerm, elevationTerm);
		try
		{
			// 77 °F at 50 % gives a dew point of 56.934.
			Near(56.934, fce(77, 50));
			// At 100 % the formula lands a hair above the air temperature and is capped.
			Assert.Equal(77f, fce(77, 100));
			Near(-147.173, fce(-100, 1));
			// Humidity below 1 or above 100 is rejected, and so is temperature outside -100..200.
			Assert.Equal(-32768f, fce(77, 0.9f));
			Assert.Equal(-32768f, fce(77, 100.1f));
			Assert.Equal(-32768f, fce(-100.1f, 50));
			Assert.Equal(-32768f, fce(200.1f, 50));
			// dav chooses the density unit. The two results differ by the factor of about 16.018
			// between pounds per cubic foot and kilograms per cubic metre.
			dav = 0;
			Near(0.074340, CalcAirDensity(68, 29.92f, 50), 1e-6);
			dav = 1;
			Near(1.190808, CalcAirDensity(68, 29.92f, 50), 1e-5);
			// A missing temperature, pressure or humidity each gives -32768.
			Assert.Equal(-32768f, CalcAirDensity(-32768, 29.92f, 50));
			Assert.Equal(-32768f, CalcAirDensity(68, -32768, 50));
			Assert.Equal(-32768f, CalcAirDensity(68, 29.92f, -32768));
			// The first argument, 50, comes back unchanged.
			Assert.Equal(50f, GetTemperature(50, 20));
			// THSWIlattitudeTasks reads sinDecl and cosDecl, so they must be set first. The
			// products are sin 40° × 0.5 = 0.321394 and cos 40° × 0.8 = 0.612836.
			sinDecl = 0.5f;
			cosDecl = 0.8f;
			THSWIlattitudeTasks(40);
			Near(0.642788, sinLat, 1e-6);
			Near(0.766044, cosLat, 1e-6);
			Near(0.321394, sinLatDecl, 1e-6);
			Near(0.612836, cosLatDecl, 1e-6);
			Near(0.328, latitudeTerm, 1e-6);
			// The latitude term stays 0.328 at -40, so it does not follow the sign of the
			// latitude.
			THSWIlattitudeTasks(-40);
			Near(-0.642788, sinLat, 1e-6);
			Near(0.328, latitudeTerm, 1e-6);
			THSWIElevationTasks(0);
			Near(-0.62, elevationTerm, 1e-6);
			// 1000 raises elevationTerm from -0.62 by 0.020077.
			THSWIElevationTasks(1000);
			Near(-0.599923, elevationTerm, 1e-6);
		}
		finally { (dav, sinDecl, cosDecl, sinLat, cosLat, sinLatDecl, cosLatDecl, latitudeTerm, elevationTerm) = saved; }
	}

	// Job 19: the class of an id is the 5-bit field at bits 10..14 (faq: bits 5..9).
	[Fact]
	public void IdClassesReadTheirBitFields()
	{
		// The int is reinterpreted in place as the tag struct, and the six predicates are printed
		// in order as a string of 0s and 1s.
		string Classes(int word)
		{
			var id = (WeatherDataIDTag*)&word;
			return $"{(fal(id) ? 1 : 0)}{(fam(id) ? 1 : 0)}{(fan(id) ? 1 : 0)}{(fao(id) ? 1 : 0)}{(fap(id) ? 1 : 0)}{(faq(id) ? 1 : 0)}";
		}
		// Class 0 sets only the first flag, and class 1 adds the fourth. The value 31 in bits 0..4
		// leaves class 3 reading like class 2. Classes 10 and 16 set none.
		Assert.Equal("100000", Classes(0 << 10));
		Assert.Equal("100100", Classes(1 << 10));
		Assert.Equal("100010", Classes(2 << 10));
		Assert.Equal("100010", Classes(3 << 10 | 31));
		Assert.Equal("010000", Classes(4 << 10));
		Assert.Equal("010100", Classes(9 << 10));
		Assert.Equal("000000", Classes(10 << 10));
		Assert.Equal("100001", Classes(5 << 5));
		Assert.Equal("100001", Classes(6 << 5));
		Assert.Equal("000000", Classes(16 << 10));
	}
}
