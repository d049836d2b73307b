/*
 * Constant messages that the licence checks return to the user, such as the message half of
 * ActivateEditingAsync's results.
 */
namespace GarreZa;

/// <summary>Messages of the licence checks.</summary>
public static class Strings
{
    public const string authorization_not_embedded = "此版本未内置授权公钥，无法验证授权";
    public const string authorization_expired = "授权已过期，请续期后再试";
    public const string license_verify_failed = "授权验证失败，请稍后重试";
    public const string license_response_too_large = "授权服务器的响应过大";
    public const string license_rejected = "授权服务器的响应未通过校验";
    public const string license_export_only = "授权有效，仅可导出";
    public const string license_editing_missing = "授权有效，但未包含编辑授权";
    public const string license_verify_ok = "授权有效，编辑授权至";
    /// <summary>
    /// Returned for every caught network, parse or I/O exception, not only for connection failures.
    /// </summary>
    public const string license_offline = "无法连接授权服务器，请检查网络后重试";
    public const string license_enter_code = "请输入授权码";
    /// <summary>
    /// Ends with a space because ActivateEditingAsync appends the formatted grace time directly
    /// after it.
    /// </summary>
    public const string license_edit_until = "编辑授权有效至 ";
    public const string license_edit_refresh_needed = "编辑授权需要重新验证";
}
