/*
 * Holds the process-wide roots and platform hooks that other services read, such as the data root
 * where pano tiles are built and the resources root where the tool is looked up. The roots start
 * at the app's base folder and a GarreZa folder under local application data. The secret and
 * machine-code hooks throw InvalidOperationException until Configure replaces them, so a host must
 * call Configure before any secret or activation lookup. Configure resolves relative roots against
 * the current directory.
 */
namespace GarreZa.Services;

public static class PlatformRuntime
{
	public static string ResourcesRoot { get; private set; } = AppContext.BaseDirectory;
	public static string DataRoot { get; private set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GarreZa");
	private static Func<string, string> readSecret = _ => throw new InvalidOperationException("Платформенное хранилище секретов не настроено.");
	private static Action<string, string> writeSecret = (_, _) => throw new InvalidOperationException("Платформенное хранилище секретов не настроено.");
	private static Func<string> machineCode = () => throw new InvalidOperationException("Платформенный код активации не настроен.");

	public static void Configure(string resourcesRoot, string dataRoot, Func<string, string> readSecret, Action<string, string> writeSecret, Func<string> machineCode)
	{
		ResourcesRoot = Path.GetFullPath(resourcesRoot);
		DataRoot = Path.GetFullPath(dataRoot);
		PlatformRuntime.readSecret = readSecret ?? throw new ArgumentNullException(nameof(readSecret));
		PlatformRuntime.writeSecret = writeSecret ?? throw new ArgumentNullException(nameof(writeSecret));
		PlatformRuntime.machineCode = machineCode ?? throw new ArgumentNullException(nameof(machineCode));
	}

	public static string ReadSecret(string key) => readSecret(key);
	public static void WriteSecret(string key, string value) => writeSecret(key, value);
	public static string GetMachineCode() => machineCode();
	/// <summary>
	/// Secret-store key of the authorization code the user entered.
	/// </summary>
	public const string AuthorizationCodeKey = "authorization-code";
	/// <summary>
	/// Windows paths are compared without regard to case, while other platforms compare them
	/// exactly, matching each platform's usual file-system behaviour.
	/// </summary>
	internal static StringComparison PathComparison => OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
}
