// Each job as a user does it on the device stand-in, against the backend stand-in; one class, so one test at a time.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android;
using PanicButton;
using Xunit;

/// <summary>
/// The tests share one backend, the captured console, Host and Sessions. Each test makes its own
/// accounts with new DNIs, so none relies on data another test left.
/// </summary>
public class Jobs
{
    /// <summary>
    /// Receives everything written to the console, including the backend's SMS lines. It is never
    /// cleared, so Sms reads the newest match.
    /// </summary>
    static readonly StringWriter console = new();
    static readonly HttpClient web = new();
    /// <summary>
    /// Counts NewUser calls for the whole run, so no two tests get the same DNI.
    /// </summary>
    static int users;

    static Jobs()
    {
        // Output is redirected before the backend starts, so every SMS line it prints lands in
        // console.
        Console.SetOut(console);
        // Port 0 lets the server pick a free port. The first entry of Urls, read after Start, is
        // the address the app then calls.
        Sessions.host = Backend.Start("http://127.0.0.1:0").Urls.First();
    }

    public Jobs()
    {
        // This is the fix the Location and Panic tests expect in their map links. Location_IsKept
        // sets it to null, so it is restored before each test.
        Host.Gps = (-34.6037, -58.3816);
        // Zeroed so that a location kept by an earlier login cannot pass the check in
        // Location_IsKept.
        Sessions.latitude = Sessions.longitude = 0;
    }

    // The app started anew, with no remembered login.
    static void Start()
    {
        // File.Delete does not throw when the file is missing, so this also works on the first
        // start.
        File.Delete(Login.myfile);
        Phone.Start();
    }

    static string Run(params string[] commands)
    {
        // An error here throws out of the test rather than being printed, as it is in Phone.Main.
        foreach (var command in commands) Phone.Do(command);
        return Phone.Screen();
    }

    /// <summary>
    /// The capture stops at the end of the line, so it holds just that one message. Last throws
    /// when that number never got a message.
    /// </summary>
    static string Sms(string phone) => Regex.Matches(console.ToString(), "SMS to " + Regex.Escape(phone) + ": (.*)").Last().Groups[1].Value;

    // A new account made on CreateAccount: its DNI; its phone is "11" + DNI and its password "secreto".
    static string NewUser()
    {
        string dni = (30000000 + ++users).ToString();
        Start();
        Run("tap create_account_link", "type nombre Ana", "type user " + dni, "type telefono 11" + dni, "type password secreto", "tap save_button", "ok");
        return dni;
    }

    static string LogIn(string dni, string password = "secreto", params string[] before)
    {
        Start();
        // Commands in before run after both fields are typed and before the login tap. The
        // remember test passes tap remember_switch here to turn the switch off.
        return Run(new[] { "type user " + dni, "type password " + password }.Concat(before).Append("tap button_ahora_no").ToArray());
    }

    /// <summary>
    /// Each contact is entered from the contacts tab; the screen after the last save is returned.
    /// </summary>
    static string AddContacts(params string[] phones) =>
        Run(phones.SelectMany(p => new[] { "nav botton_contact", "type nombre Contacto " + p, "type telefono " + p, "tap save_button" }).ToArray());

    [Fact]
    public void Start_ShowsLogin_AndChecksItsFields()
    {
        Start();
        // The switch starts on, so a plain LogIn is remembered.
        Assert.Contains("remember_switch: Recordarme [on]", Phone.Screen());
        Assert.Contains("message: Ingresá tu DNI", Run("tap button_ahora_no"));
        Assert.Contains("message: Ingresá tu contraseña", Run("type user 123456", "tap button_ahora_no"));
    }

    [Fact]
    public void CreateAccount_RegistersOnce_AndShowsTheWrongField()
    {
        Start();
        Run("tap create_account_link", "type nombre Ana", "type user 29000001", "type telefono 11-2900", "type password secreto");
        // The phone with a dash is refused; with 1129000001 the same data registers.
        Assert.Contains("message: Ingrese un teléfono válido", Run("tap save_button"));
        Assert.Contains("Usuario registrado con éxito", Run("type telefono 1129000001", "tap save_button"));
        Run("ok", "tap create_account_link", "type nombre Otra", "type user 29000001", "type telefono 1129000009", "type password otraclave");
        Assert.Contains("message: Ya existe una cuenta con ese DNI", Run("tap save_button"));
    }

    [Fact]
    public void LogIn_FillsSessions_AndIsRememberedOnlyWithTheSwitchOn()
    {
        string dni = NewUser();
        Assert.Contains("message: DNI o contraseña incorrecta", LogIn(dni, "otraclave"));
        Assert.StartsWith("== MainActivity ==", LogIn(dni));
        Assert.Equal((int.Parse(dni), "Ana", "11" + dni, "secreto"), (Sessions.dni, Sessions.nombre, Sessions.telefono, Sessions.password));
        // A restart without deleting the login file goes straight to MainActivity.
        Phone.Start();
        Assert.StartsWith("== MainActivity ==", Phone.Screen());
        // Logging in again with the switch turned off makes the next restart show Login.
        LogIn(dni, "secreto", "tap remember_switch");
        Phone.Start();
        Assert.StartsWith("== Login ==", Phone.Screen());
    }

    [Fact]
    public void Recovery_TextsANewPassword_ThatReplacesTheOld()
    {
        string dni = NewUser();
        Run("tap new_password");
        Assert.Contains("Ingrese un teléfono válido", Run("type phone_login_edittext 12ab", "tap recovery_next_button"));
        Run("type phone_login_edittext 1199999999");
        // Clicked directly rather than through Do, so the screen is read before Host.Run has run
        // the click's work.
        Host.Activities.Last().FindViewById<Android.Views.View>(Host.Id("recovery_next_button")).PerformClick();
        Assert.DoesNotContain("no coincide", Phone.Screen());
        Host.Run();
        Assert.Contains("no coincide con ningún usuario", Phone.Screen());
        Assert.Contains("Nueva contraseña enviada a su teléfono", Run("type phone_login_edittext 11" + dni, "tap recovery_next_button"));
        Assert.Contains("DNI o contraseña incorrecta", LogIn(dni));
        // The new password is the last word of the newest SMS sent to the account's phone.
        Assert.StartsWith("== MainActivity ==", LogIn(dni, Regex.Match(Sms("11" + dni), "es (\\w+)$").Groups[1].Value));
    }

    [Fact]
    public void Location_IsKept_AndMapsShowsIt()
    {
        string dni = NewUser();
        Host.Gps = null;
        // With no fix and no granted permission, login meets the location dialog.
        Host.Granted.Clear();
        Assert.Contains("Activa la localización en el dispositivo", LogIn(dni));
        Assert.DoesNotContain("[dialog]", Run("ok"));
        Assert.Contains("para ver el mapa", Run("nav navigation_maps"));
        Host.Gps = (-34.6037, -58.3816);
        LogIn(dni);
        Assert.Equal((-34.6037, -58.3816), (Sessions.latitude, Sessions.longitude));
        string url = Regex.Match(Run("nav navigation_maps"), "webView: (.*)").Groups[1].Value;
        // Read from the WebView line of the maps tab; it must match the session host exactly.
        Assert.Equal(Sessions.host + "/maps?latitude=-34.6037&longitude=-58.3816", url);
        Assert.Contains("-34.6037, longitud -58.3816", web.GetStringAsync(url).Result);
    }

    [Fact]
    public void Contacts_AreAdded_Listed_AndDeletedAfterConfirming()
    {
        LogIn(NewUser());
        Assert.Contains("message: Ingresá un nombre", Run("nav botton_contact", "type telefono 1140000001", "tap save_button"));
        // The pattern asks for item 0 with the first phone and item 1 with the second, in that
        // order.
        Assert.Matches("item 0:\n.*1140000001\n.*\n.*item 1:\n.*1140000002", AddContacts("1140000001", "1140000002"));
        Assert.Contains("¿Desea borrar este contacto?", Run("item 0"));
        // Answering no keeps the contact; item 0 followed by yes removes it.
        Assert.Contains("1140000001", Run("no"));
        Assert.DoesNotContain("1140000001", Run("item 0", "yes"));
        LogIn(NewUser());
        Assert.DoesNotContain("1140000002", Run("nav botton_contact", "tap show_contacts_button"));
    }

    [Fact]
    public void Panic_TextsEachContactTheMap_OrSaysThereAreNone()
    {
        LogIn(NewUser());
        Assert.Contains("No tenés contactos para avisar", Run("tap panic_button"));
        AddContacts("1141000001", "1141000002");
        Assert.Contains("Alerta enviada a tus contactos", Run("ok", "nav botton_home", "tap panic_button"));
        Assert.All(new[] { "1141000001", "1141000002" }, phone => Assert.Contains("/maps?latitude=-34.6037&longitude=-58.3816", Sms(phone)));
    }

    [Fact]
    public void Panic_SendsTheAttachedFile_OfAnAllowedTypeAndSize()
    {
        LogIn(NewUser());
        AddContacts("1142000001");
        string dir = Directory.CreateTempSubdirectory().FullName;
        byte[] photo = Guid.NewGuid().ToByteArray();
        File.WriteAllBytes(dir + "/foto.jpg", photo);
        File.WriteAllBytes(dir + "/nota.txt", photo);
        // 102 << 20 is 106,954,752 bytes (102 MiB); SetLength sizes the file without writing its
        // bytes.
        using (var big = File.Create(dir + "/grande.mp4")) big.SetLength(102L << 20);
        // A text file leaves the screen on Myfile; back returns from it before the next pick.
        Assert.StartsWith("== Myfile ==", Run("nav botton_home", $"pick {dir}/nota.txt", "tap file_button"));
        Assert.Contains("El archivo supera el tamaño permitido", Run("back", $"pick {dir}/grande.mp4", "tap file_button"));
        Assert.Contains("file_name: Archivo adjunto: foto.jpg", Run("ok", $"pick {dir}/foto.jpg", "tap file_button"));
        Assert.DoesNotContain("file_name", Run("tap panic_button"));
        // The link in the contact's message must give back the same 16 random bytes.
        Assert.Equal(photo, web.GetByteArrayAsync(Regex.Match(Sms("1142000001"), "Archivo: (\\S+)").Groups[1].Value).Result);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void UpdateUser_SavesTheNewData_AndRefusesAMalformedPhone()
    {
        string dni = NewUser();
        LogIn(dni);
        Assert.Contains("message: Ingrese un teléfono válido", Run("nav botton_profile", "type telefono 12", "tap save_button"));
        Assert.Contains("Datos guardados", Run("type nombre Ana María", "type telefono +541143000001", "type password nueva123", "tap save_button"));
        Assert.Contains("DNI o contraseña incorrecta", LogIn(dni));
        Assert.StartsWith("== MainActivity ==", LogIn(dni, "nueva123"));
        Assert.Equal(("Ana María", "+541143000001"), (Sessions.nombre, Sessions.telefono));
        Start();
        // Recovery finds the account by its new phone, so the phone change reached the backend.
        Assert.Contains("Nueva contraseña enviada", Run("tap new_password", "type phone_login_edittext +541143000001", "tap recovery_next_button"));
    }
}
