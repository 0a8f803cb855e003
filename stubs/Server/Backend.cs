// Stand-in for the app's backend (Sessions.host): users, contacts and files in memory; a text message is a console line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class Backend
{
    const string Secret = "boton_panico_app";

    class User { public int id; public string nombre, dni, telefono, password; }
    class Contact { public int id, id_usuario; public string nombre, telefono; }
    public record Borrado(int id_contacto, string password);

    static readonly List<User> users = new();
    static readonly List<Contact> contacts = new();
    static readonly List<(string Name, byte[] Bytes)> files = new();
    static int next;

    public static void Main() => Start("http://localhost:5000").WaitForShutdown();

    static string F(HttpRequest r, string key) => r.HasFormContentType && r.Form.ContainsKey(key) ? r.Form[key] : r.Query[key].ToString();

    static User Caller(HttpRequest r) => F(r, "host_pass") == Secret ? users.FirstOrDefault(u => u.id.ToString() == F(r, "id_usuario")) : null;

    static IResult Msg(int msg) => Results.Json(new { msg });

    static void Sms(string phone, string text) => Console.WriteLine($"SMS to {phone}: {text}");

    public static WebApplication Start(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = null);
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        var app = builder.Build();
        app.Urls.Add(url);

        app.MapPost("/register", (HttpRequest r) =>
        {
            var user = new User { id = ++next, nombre = F(r, "nombre"), dni = F(r, "dni"), telefono = F(r, "telefono"), password = F(r, "password") };
            if (F(r, "host_pass") != Secret || user.dni == "") return Msg(3);
            if (users.Any(u => u.dni == user.dni)) return Msg(2);
            users.Add(user);
            return Msg(1);
        });

        app.MapPost("/login", (HttpRequest r) =>
        {
            var u = users.FirstOrDefault(u => u.dni == F(r, "dni") && u.password == F(r, "password"));
            return F(r, "host_pass") != Secret ? Msg(3) : u == null ? Msg(2) : Results.Json(new { msg = 1, id_usuario = u.id, u.nombre, u.dni, u.password, u.telefono });
        });

        app.MapGet("/recovery", (HttpRequest r) =>
        {
            var u = users.FirstOrDefault(u => u.telefono == F(r, "telefono"));
            if (F(r, "password") != Secret) return Msg(3);
            if (u == null) return Msg(2);
            u.password = Random.Shared.Next(10000000, 100000000).ToString();
            Sms(u.telefono, "Tu nueva contraseña es " + u.password);
            return Results.Json(new { msg = 1, u.password });
        });

        app.MapPost("/update_user", (HttpRequest r) =>
        {
            var u = Caller(r);
            if (u == null) return Msg(3);
            (u.nombre, u.telefono, u.password) = (F(r, "nombre"), F(r, "telefono"), F(r, "password"));
            return Msg(1);
        });

        app.MapPost("/add_contact", (HttpRequest r) =>
        {
            var u = Caller(r);
            if (u == null) return Msg(3);
            contacts.Add(new Contact { id = ++next, id_usuario = u.id, nombre = F(r, "nombre"), telefono = F(r, "telefono") });
            return Msg(1);
        });

        app.MapGet("/listar_contactos", (HttpRequest r) => F(r, "password") != Secret ? "" :
            string.Concat(contacts.Where(c => c.id_usuario.ToString() == F(r, "id_usuario")).Select(c => $"{c.id},{c.nombre},{c.telefono}\n")));

        app.MapDelete("/delete_contact", ([FromBody] Borrado b) =>
            Msg(b.password == Secret && contacts.RemoveAll(c => c.id == b.id_contacto) > 0 ? 1 : 2));

        app.MapPost("/panic", (HttpRequest r) =>
        {
            var u = Caller(r);
            if (u == null) return Msg(3);
            if (!contacts.Any(c => c.id_usuario == u.id)) return Msg(2);
            string site = $"{r.Scheme}://{r.Host}";
            string text = $"{u.nombre} necesita ayuda. Ubicación: {site}/maps?latitude={F(r, "latitude")}&longitude={F(r, "longitude")}";
            if (r.HasFormContentType && r.Form.Files.FirstOrDefault() is IFormFile file)
            {
                var bytes = new MemoryStream();
                file.CopyTo(bytes);
                files.Add((Path.GetFileName(file.FileName), bytes.ToArray()));
                text += $" Archivo: {site}/archivo/{files.Count - 1}/{Uri.EscapeDataString(files.Last().Name)}";
            }
            foreach (var c in contacts.Where(c => c.id_usuario == u.id)) Sms(c.telefono, text);
            return Msg(1);
        });

        app.MapGet("/archivo/{id}/{name}", (int id) =>
            id < files.Count ? Results.File(files[id].Bytes, "application/octet-stream") : Results.NotFound());

        app.MapGet("/maps", (double latitude, double longitude) => Results.Content(FormattableString.Invariant(
            $"<html><body><h2>Ubicación</h2><p>Latitud {latitude}, longitud {longitude}</p></body></html>"), "text/html; charset=utf-8"));

        app.Start();
        return app;
    }
}
