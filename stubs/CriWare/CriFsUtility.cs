// Stand-in for CRI File System's CriFsUtility: binding a CPK file succeeds when the file exists.
using System.IO;

public static class CriFsUtility
{
	public static CriFsBindRequest BindCpk(CriFsBinder targetBinder, string srcPath)
	{
		var request = new CriFsBindRequest();
		if (File.Exists(srcPath)) {
			request.bindId = CriFsBinder.Bind(srcPath);
		} else {
			request.error = "file not found: " + srcPath;
		}
		return request;
	}
}
