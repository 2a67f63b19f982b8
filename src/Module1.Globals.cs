internal partial class Module1
{
	// Unit selectors; 0 keeps the stored, standard units.
	internal static int dbq;
	internal static int dai;
	internal static int dbd;
	internal static int dbh;
	internal static int dbs;
	internal static int dbl;
	internal static int dav;

	internal static float sinLat;
	internal static float cosLat;
	internal static float sinDecl;
	internal static float cosDecl;
	internal static float sinLatDecl;
	internal static float cosLatDecl;
	internal static float latitudeTerm;
	internal static float elevationTerm;

	internal static unsafe void* hHour;
	internal static unsafe void* hArrow;
	internal static unsafe void* crs;
	internal static unsafe void* crq;
	internal static bool autoStuffOk;

	// Packed date and time of the last archive record, sent with an archive download.
	internal static int awq;
	internal static int awm;
}
