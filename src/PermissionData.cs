/// <summary>
/// A permission's name and whether the phone granted it, as the permission request answers.
/// </summary>
public class PermissionData
{
    public string permission;
    public bool isget;
}
