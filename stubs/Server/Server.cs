// Stand-in for the checking service that AllaRia2 talks to at Program.serviceUrl: GET /speedtest, the
// registration/update service IMCM_Up (SOAP 1.1 at /up), the organisation service iOrgLic (SOAP 1.1 at /org),
// the stamp service (JSON, POST /mark/{pdf417}/{datamatrix}) and GET /lib/{key} for the URLs GetLibURL gives.
// Written from the program's callers; answers from the data files beside the exe, keeps what it learns
// (registrations, check counts) in server-state.json and error reports under reports/ in the working folder.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

static class Server
{
    const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
    const string StateFile = "server-state.json";
    const long Interval = 600; // Secure.interval, seconds
    static readonly string DataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
    static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);
    static State state;
    static string basePath;

    class Fault : Exception { public Fault(string message) : base(message) { } }
    class Reg { public string AuthKey, Serial; }
    class State
    {
        public Dictionary<string, Reg> Devices = new Dictionary<string, Reg>();
        public Dictionary<string, int> Checks = new Dictionary<string, int>();
    }

    static void Main(string[] args)
    {
        string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:7076/";
        if (!prefix.EndsWith("/")) prefix += "/";
        basePath = new Uri(prefix).AbsolutePath.TrimEnd('/');
        state = File.Exists(StateFile) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(StateFile)) : new State();
        var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("Server: {0}, data {1}, state {2}", prefix, DataDir, Path.GetFullPath(StateFile));
        while (true)
        {
            var ctx = listener.GetContext();
            try { Handle(ctx); }
            catch (Exception e)
            {
                Console.WriteLine("  error: " + e);
                try { Send(ctx, 500, "text/plain; charset=utf-8", Utf8.GetBytes(e.Message)); } catch { }
            }
        }
    }

    static void Handle(HttpListenerContext ctx)
    {
        string method = ctx.Request.HttpMethod, path = ctx.Request.Url.AbsolutePath;
        if (path.StartsWith(basePath)) path = path.Substring(basePath.Length);
        Console.WriteLine("{0:HH:mm:ss} {1} {2}", DateTime.Now, method, path);
        string lib = method == "GET" && path.StartsWith("/lib/") ? Lib(Uri.UnescapeDataString(path.Substring(5))) : null;
        if (method == "GET" && path == "/speedtest")
            Send(ctx, 200, "text/plain", Utf8.GetBytes("OK"));
        else if (lib != null)
            Send(ctx, 200, "application/octet-stream", File.ReadAllBytes(lib));
        else if (method == "POST" && (path == "/up" || path == "/org"))
            SoapCall(ctx);
        else if (method == "POST" && path.StartsWith("/mark/"))
            Mark(ctx, path.Substring(6));
        else
            Send(ctx, 404, "text/plain", Utf8.GetBytes("Not found"));
    }

    static void Send(HttpListenerContext ctx, int status, string type, byte[] body)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.ContentLength64 = body.Length;
        ctx.Response.OutputStream.Write(body, 0, body.Length);
        ctx.Response.Close();
    }

    // SOAP 1.1: the Body's first element is the XxxRequest; dispatch on SOAPAction, else on that element's name.
    static void SoapCall(HttpListenerContext ctx)
    {
        var reader = XmlReader.Create(ctx.Request.InputStream);
        while (reader.Read() && !(reader.NodeType == XmlNodeType.Element && reader.LocalName == "Body")) { }
        reader.Read();
        if (reader.MoveToContent() != XmlNodeType.Element) throw new Exception("No request in the SOAP Body");
        string action = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"', ' ');
        string op = action.Length > 0 ? action.Substring(action.LastIndexOf('/') + 1) : reader.LocalName;
        var ms = new MemoryStream();
        int status = 200;
        using (var w = XmlWriter.Create(ms, new XmlWriterSettings { Encoding = Utf8 }))
        {
            w.WriteStartElement("s", "Envelope", SoapNs);
            w.WriteStartElement("s", "Body", SoapNs);
            try
            {
                object resp = Invoke(op, reader, ctx.Request.Url);
                new XmlSerializer(resp.GetType()).Serialize(w, resp);
                Console.WriteLine("  " + op);
            }
            catch (Exception f)
            {
                Console.WriteLine("  {0}: fault {1}", op, f is Fault ? f.Message : f.ToString());
                status = 500;
                w.WriteStartElement("s", "Fault", SoapNs);
                w.WriteElementString("faultcode", f is Fault ? "s:Client" : "s:Server");
                w.WriteElementString("faultstring", f.Message);
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
        }
        Send(ctx, status, "text/xml; charset=utf-8", ms.ToArray());
    }

    static T Read<T>(XmlReader reader) => (T)new XmlSerializer(typeof(T)).Deserialize(reader);

    static object Invoke(string op, XmlReader reader, Uri url)
    {
        switch (op)
        {
            case "RegisterDevice":
            {
                var r = Read<RegisterDeviceRequest>(reader);
                if (Terminal(r.IMEI) == null)
                    return new RegisterDeviceResponse(new DeviceInfo { ErrorMessage = "Терминал не найден в списке разрешённых. Обратитесь к администратору." });
                var key = new byte[16];
                using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(key);
                state.Devices[r.IMEI] = new Reg { AuthKey = Convert.ToBase64String(key), Serial = r.Serial ?? "" };
                Save();
                return new RegisterDeviceResponse(Info(r.IMEI));
            }
            case "StartCheck":
            {
                var r = Read<StartCheckRequest>(reader);
                if (r.IMEI == null || !state.Devices.ContainsKey(r.IMEI) || Terminal(r.IMEI) == null)
                    return new StartCheckResponse(new DeviceInfo { ErrorMessage = "NotFound" });
                return new StartCheckResponse(KeyOk(r.IMEI, r.Key) ? Info(r.IMEI) : new DeviceInfo { ErrorMessage = "Access Denied" });
            }
            // The program asks for versions and libraries before the terminal is registered: no key check.
            case "GetVersionInfo":
            {
                var r = Read<GetVersionInfoRequest>(reader);
                var p = Json("product.json");
                return new GetVersionInfoResponse(new ProductInfo { Version = (string)p["Version"], FileName = (string)p["FileName"] });
            }
            case "GetVersion":
            {
                var r = Read<GetVersionRequest>(reader);
                string file = Path.Combine(DataDir, "files", Path.GetFileName(r.FileName ?? ""));
                if (!File.Exists(file)) throw new Fault("Файл " + r.FileName + " не найден");
                return new GetVersionResponse(File.ReadAllBytes(file));
            }
            case "GetLibURL":
            {
                var r = Read<GetLibURLRequest>(reader);
                if (Lib(r.Version) == null) throw new Fault("Библиотека " + r.Version + " не найдена");
                return new GetLibURLResponse(url.GetLeftPart(UriPartial.Authority) + basePath + "/lib/" + Uri.EscapeDataString(r.Version));
            }
            case "UploadInfo": // its contract has no Key, so a report is taken from any terminal
            {
                var r = Read<UploadInfoRequest>(reader);
                Directory.CreateDirectory("reports");
                string name = Path.Combine("reports", DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-"
                    + new string((r.IMEI ?? "").Where(char.IsLetterOrDigit).ToArray()));
                string data = r.Data is XmlNode[] nodes ? string.Concat(nodes.Where(n => !(n is XmlAttribute)).Select(n => n.OuterXml)) : Convert.ToString(r.Data);
                File.WriteAllText(name + ".txt", data + "\r\n\r\n" + r.Info, Utf8);
                if (r.ScreenShot != null && r.ScreenShot.Length > 0)
                    File.WriteAllBytes(name + (r.ScreenShot[0] == 0x89 && r.ScreenShot.Length > 1 && r.ScreenShot[1] == 'P' ? ".png" : ".bin"), r.ScreenShot);
                Console.WriteLine("  report " + Path.GetFullPath(name) + ".txt");
                return new UploadInfoResponse(true);
            }
            case "GetOrgList":
            {
                var r = Read<GetOrgListRequest>(reader);
                Check(r.IMEI, r.Key);
                var all = JsonConvert.DeserializeObject<DataTable>(File.ReadAllText(Path.Combine(DataDir, "orgs.json")));
                var table = all.Clone();
                table.TableName = "OrgList";
                table.Columns.Add("kpp", typeof(string)); // the licence's KPP, by which the program lists the branches
                foreach (DataRow row in all.Rows)
                    if (row["INN"].ToString() == (r.INN ?? "").Trim() && (string.IsNullOrEmpty(r.KPP) || row["KPP"].ToString() == r.KPP.Trim()))
                        table.Rows.Add(row.ItemArray.Concat(new[] { row["KPP"] }).ToArray());
                table.AcceptChanges();
                return new GetOrgListResponse(table);
            }
        }
        throw new Fault("Неизвестная операция " + op);
    }

    static JObject Json(string file) => JObject.Parse(File.ReadAllText(Path.Combine(DataDir, file)));

    static JObject Terminal(string imei) => imei == null ? null : Json("terminals.json")[imei] as JObject;

    // The library file for a server key, or null.
    static string Lib(string key)
    {
        string file = key == null ? null : (string)Json("product.json")["Libraries"][key];
        return file == null ? null : Path.Combine(DataDir, "files", Path.GetFileName(file));
    }

    // A registered terminal's DeviceInfo: its organisation from the data, its key and serial from the state.
    static DeviceInfo Info(string imei)
    {
        var d = Terminal(imei).ToObject<DeviceInfo>();
        d.AuthKey = state.Devices[imei].AuthKey;
        d.SerialNumber = state.Devices[imei].Serial;
        d.ErrorMessage = "";
        return d;
    }

    static void Check(string imei, string key)
    {
        if (!KeyOk(imei, key)) throw new Fault("Access Denied");
    }

    // The Key as Secure.ident.Encode makes it: Base64 of AES-128-CBC (key Secure.key, all zero; IV the terminal's
    // AuthKey) of ushort 0xABEA, long UTC ticks, string serial, ushort 0xABEA (BinaryWriter).
    static bool KeyOk(string imei, string key)
    {
        Reg reg;
        if (imei == null || key == null || !state.Devices.TryGetValue(imei, out reg)) return false;
        try
        {
            byte[] cipher = Convert.FromBase64String(key), plain;
            using (var aes = new RijndaelManaged { KeySize = 128, Key = new byte[16], IV = Convert.FromBase64String(reg.AuthKey) })
                plain = aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);
            var rd = new BinaryReader(new MemoryStream(plain));
            if (rd.ReadUInt16() != 0xABEA) return false;
            long ticks = rd.ReadInt64();
            string serial = rd.ReadString();
            return rd.ReadUInt16() == 0xABEA && serial == reg.Serial
                && Math.Abs((DateTime.UtcNow - new DateTime(ticks)).TotalSeconds) < Interval;
        }
        catch (Exception)
        {
            return false;
        }
    }

    static void Mark(HttpListenerContext ctx, string rest)
    {
        string pdf = rest.Split('/')[0];
        var req = JObject.Parse(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
        var stamp = Json("stamps.json")[pdf] as JObject;
        object result;
        if (!KeyOk((string)req["IMEI"], (string)req["Key"]))
            result = MarkResult(false, "Access Denied", 0, null);
        else if (stamp == null)
            result = MarkResult(false, "Марка не найдена в ЕГАИС", 0, null);
        else
        {
            int count;
            state.Checks.TryGetValue(pdf, out count);
            state.Checks[pdf] = ++count;
            Save();
            result = MarkResult(true, null, count, new { MarkInfoResult = stamp.Properties().Select(p => new { Key = p.Name, Value = (string)p.Value }) });
        }
        string json = JsonConvert.SerializeObject(new { GetMarkInfoResult = result });
        Console.WriteLine("  " + json.Substring(0, Math.Min(json.Length, 100)));
        Send(ctx, 200, "application/json; charset=utf-8", Utf8.GetBytes(json));
    }

    static object MarkResult(bool success, string error, int count, object data) =>
        new { Success = success, Error = error, ResultCount = count, MarkData = data };

    static void Save() => File.WriteAllText(StateFile, JsonConvert.SerializeObject(state, Newtonsoft.Json.Formatting.Indented));
}
