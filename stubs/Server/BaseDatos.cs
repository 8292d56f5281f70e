// Part of the stand-in for the sign-in and database service (see README). Builds the SQLite
// files that the app opens by name from the plain SQL text in sql/<name>.sql, and zips them at
// the zip's root, as the app's DownloadPage unpacks them into app data db/.
using System.IO.Compression;
using SQLite;
using SQLitePCL;

namespace BotPlusServer;

public static class BaseDatos
{
	/// <summary>Runs every sql/*.sql into outDir/&lt;name&gt;.db. Returns the files made.</summary>
	public static List<string> Construye(string sqlDir, string outDir)
	{
		Directory.CreateDirectory(outDir);
		var hechos = new List<string>();
		foreach (var sqlFile in Directory.GetFiles(sqlDir, "*.sql").OrderBy(f => f))
		{
			string dbFile = Path.Combine(outDir, Path.GetFileNameWithoutExtension(sqlFile) + ".db");
			if (File.Exists(dbFile))
				File.Delete(dbFile);
			using (var db = new SQLiteConnection(dbFile))
			{
				if (raw.sqlite3_exec(db.Handle, File.ReadAllText(sqlFile), out string error) != raw.SQLITE_OK)
					throw new InvalidDataException($"{Path.GetFileName(sqlFile)}: {error}");
			}
			hechos.Add(dbFile);
		}
		return hechos;
	}

	/// <summary>Builds the databases and zips them into zipPath.</summary>
	public static void ConstruyeZip(string sqlDir, string zipPath)
	{
		string tmp = Path.Combine(Path.GetTempPath(), "botplus-db-" + Guid.NewGuid().ToString("N"));
		try
		{
			Construye(sqlDir, tmp);
			if (File.Exists(zipPath))
				File.Delete(zipPath);
			ZipFile.CreateFromDirectory(tmp, zipPath);
		}
		finally
		{
			Directory.Delete(tmp, true);
		}
	}
}
