using System;
using System.Net;
using static WeatherLink.Module1;

/// <summary>
/// Downloads from the station web service the archive records that follow the last one a station
/// holds.
/// </summary>
internal class WebDownload
{
	private readonly string mac;
	private ushort lastDate;
	private ushort lastTime;
	private string errorMsg;

	/// <summary>
	/// Keeps the station's three MAC bytes (offsets 1915-1917) as six upper-case hex digits.
	/// </summary>
	internal unsafe WebDownload(Station* pStation)
	{
		var station = (byte*)(pStation);
		mac = string.Format("{0:X2}{1:X2}{2:X2}", station[1915], station[1916], station[1917]);
	}

	internal void SetTimeandDateForLastRec(ushort date, ushort time)
	{
		lastDate = date;
		lastTime = time;
	}

	/// <summary>
	/// Returns 1 with the response body read into a memory stream, the response closed so the
	/// connection is free for the next request. Returns 0 on any failure, a status other than 200
	/// included, and keeps the message for GetErrorMsg.
	/// </summary>
	internal int DwnldWebData(ref System.IO.Stream dataStream)
	{
		try
		{
			var request = (HttpWebRequest)(WebRequest.Create(GetServerURL() + "?mac=" + mac + "&date=" + lastDate + "&time=" + lastTime));
			request.Timeout = 10000;
			request.UserAgent = "WLSW/600";
			var response = (HttpWebResponse)(request.GetResponse());
			if (response.StatusCode != HttpStatusCode.OK)
			{
				errorMsg = "The server replied " + (int)(response.StatusCode) + " " + response.StatusDescription;
				response.Close();
				return 0;
			}
			var body = new System.IO.MemoryStream();
			response.GetResponseStream().CopyTo(body);
			response.Close();
			body.Position = 0;
			dataStream = body;
			return 1;
		}
		catch (Exception ex)
		{
			errorMsg = ex.Message;
			return 0;
		}
	}

	internal string GetErrorMsg()
	{
		return errorMsg;
	}

	internal unsafe void LogErrorMsg(sbyte* message, sbyte* station)
	{
		LogMessage(message, station);
	}
}
