/*
 * Generic REST client for a Parse server, reached through a lazily found scene singleton. Each
 * public call (create, retrieve, modify, delete, query) builds a JSON body, picks a URI and starts
 * ProcessRequest as a coroutine, then returns a response object at once; callers poll its ready
 * flag. ProcessRequest sends a POST with the app and session headers, races a timeout coroutine
 * for the ready flag, decodes the reply and hands it to a per-operation delegate that sets
 * success, error and payload. Reflection helpers turn objects into hashtables and back by matching
 * public field names to JSON keys.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using System.Text;
using System;
using System.Collections.Generic;

public class ParseInterface : MonoBehaviour
{
    //a public access library for other classes to use parse via a singleton
    private static ParseInterface sInstance;
    private string applicationId = string.Empty;
    private string restApiKey = string.Empty;

    public const string PARSE_DATA = "Assets/Json/NonSync/parse_data.json.txt";

    /// <summary>
    /// Seconds that TimeoutRequest waits before marking an unfinished request as timed out.
    /// </summary>
    private float timeoutTime = 3f;

    //a public accessor for the singleton
    internal static ParseInterface instance
    {
        // The first access searches the scene and runs Init once. If no instance is found, null is
        // returned and the next access searches again.
        get
        {
            if (sInstance == null)
            {
                sInstance = (ParseInterface)Util.FindExpensivelyObjectOfType(typeof(ParseInterface));
                if (sInstance != null)
                {
                    sInstance.Init();
                }
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Reads the server settings from JSON data and replaces the static URIs, so requests made
    /// through the instance getter go to the configured server. DontDestroyOnLoad keeps this
    /// object, and the coroutines it runs, alive across scene loads.
    /// </summary>
    private void Init()
    {
        ParseData parseData = (ParseData)JsonManager.GetJsonData(typeof(ParseData));
        applicationId = parseData.applicationId;
        restApiKey = parseData.restApiKey;
        baseUri = parseData.serverURL + "/classes/";
        userUri = parseData.serverURL + "/users";
        loginUri = parseData.serverURL + "/login";
        GameObject.DontDestroyOnLoad(this);
    }

    //our base URI
    private static string baseUri = "https://api.parse.com/1/classes/";
    private static string userUri = "https://api.parse.com/1/users";
    private static string loginUri = "https://api.parse.com/1/login";
    /// <summary>
    /// Sent as the session header on every request while it is non-empty.
    /// </summary>
    public static string parseAccessToken = string.Empty;
    /// <summary>
    /// Default access-control table added to each create body that has none of its own; while it is
    /// empty, nothing is added.
    /// </summary>
    public static Hashtable ACL = new Hashtable();

    // useful for serializing into JSON
    private Hashtable createHashTableFromObject(object objectIn)
    {
        // Type.GetFields with no flags returns only public fields, static ones included, so each
        // of them is copied, null values too. objectId is left out; on modify the id travels in
        // the URI instead.
        Type type = objectIn.GetType();
        Hashtable h = new Hashtable();
        FieldInfo[] fields = type.GetFields();
        foreach (FieldInfo f in fields)
        {
            if (f.IsPublic && f.Name != "objectId")
            {
                h[f.Name] = f.GetValue(objectIn);
            }
        }
        return h;
    }




    //CREATE new object
    public CreateResponse Create(object objectIn)
    {
        return Create(objectIn, ParseOperationType.Normal);
    }

    /// <summary>
    /// The server class name is the runtime type's short name, so a ParseInboxMessage goes to the
    /// class of that name.
    /// </summary>
    public CreateResponse Create(object objectIn, ParseOperationType opType)
    {
        Type type = objectIn.GetType();
        string className = type.Name;
        return Create(className, createHashTableFromObject(objectIn), opType);
    }

    public CreateResponse Create(string className, Hashtable obj, ParseOperationType opType)
    {
        CreateResponse response = new CreateResponse();

        // The shared ACL table is inserted by reference, and only when the caller's table has no
        // ACL key.
        if (ACL.Keys.Count > 0 && !obj.ContainsKey("ACL"))
        {
            obj["ACL"] = ACL;
        }

        string body = MiniJSON.jsonEncode(obj);

        // A null encoding means the object could not be turned into JSON. The response is finished
        // at once and no request is sent.
        if (body == null)
        {
            response.success = false;
            response.errorMessage = "unable to parse object to json";
            response.ready = true;
        }
        else
        {
            StartCoroutine(ProcessRequest(response, ProcessCreate, GetURI(opType, className + "/"), body));
        }
        return response;
    }

    /// <summary>
    /// Uses the server's error string when there is one. Otherwise it lists every key and value;
    /// for example, a table holding only code 101 yields a message ending in "code 101" and a
    /// newline.
    /// </summary>
    static void ErrorResponse(ParseResponse response, Hashtable result)
    {
        if (result.Contains("error"))
        {
            response.errorMessage = (string)result["error"];
        }
        else
        {
            //failsafe, generate error from the contents of the result table
            string errorFromHashtable = string.Empty;
            foreach (DictionaryEntry entry in result)
            {
                errorFromHashtable += entry.Key + " " + entry.Value + "\n";
            }
            response.errorMessage = "failed without error\n displaying contents:\n " + errorFromHashtable;
        }
    }

    /// <summary>
    /// Success requires a string objectId in the reply; the id and the createdAt timestamp are then
    /// copied into the response.
    /// </summary>
    void ProcessCreate(ParseResponse response, Hashtable result)
    {
        CreateResponse createResponse = (CreateResponse)response;
        if (result.Contains("objectId") && result["objectId"] is string)
        {
            createResponse.success = true;
            createResponse.errorMessage = "no error";
            createResponse.id = (string)result["objectId"];
            createResponse.timeStamp = (string)result["createdAt"];
        }
        else
        {
            ErrorResponse(createResponse, result);
        }
    }

    public RetreiveResponse Retrieve(string className, string id)
    {
        return Retrieve(className, id, ParseOperationType.Normal, null);
    }

    /// <summary>
    /// Sent as a POST whose body carries _method GET; when objectIn is given, its public fields are
    /// sent alongside.
    /// </summary>
    public RetreiveResponse Retrieve(string className, string id, ParseOperationType opType, object objectIn)
    {
        Hashtable h = null;
        if (objectIn != null)
        {
            h = createHashTableFromObject(objectIn);
        }
        RetreiveResponse response = new RetreiveResponse();
        string body = "{\"_method\":\"GET\"}";
        if (h != null)
        {
            h["_method"] = "GET";
            body = MiniJSON.jsonEncode(h);
        }

        StartCoroutine(ProcessRequest(response, ProcessRetreive, GetURI(opType, className + "/" + id), body));
        return response;
    }

    /// <summary>
    /// Any reply containing objectId counts as success. The whole decoded table is kept as obj, and
    /// updatedAt is kept as the timestamp.
    /// </summary>
    void ProcessRetreive(ParseResponse response, Hashtable result)
    {
        RetreiveResponse retreiveResponse = (RetreiveResponse)response;
        if (result.Contains("objectId"))
        {
            retreiveResponse.success = true;
            retreiveResponse.errorMessage = "no error";
            retreiveResponse.obj = result;
            retreiveResponse.timeStamp = (string)result["updatedAt"];
        }
        else
        {
            ErrorResponse(retreiveResponse, result);
        }
    }

    //MODIFY an existing
    public CreateResponse Modify(object objectIn, string id)
    {
        Type type = objectIn.GetType();
        string className = type.Name;
        return Modify(className, id, createHashTableFromObject(objectIn), ParseOperationType.Normal);
    }

    /// <summary>
    /// The caller's table is copied before _method PUT is added, so the table passed in is left
    /// unchanged. The id is set on the response up front, since ProcessModify does not fill it.
    /// </summary>
    public CreateResponse Modify(string className, string id, Hashtable obj, ParseOperationType opType)
    {
        CreateResponse response = new CreateResponse();
        response.id = id;
        Hashtable newHash = new Hashtable(obj);
        newHash["_method"] = "PUT";
        string body = MiniJSON.jsonEncode(newHash);

        if (body == null)
        {
            response.success = false;
            response.errorMessage = "unable to parse object to json";
            response.ready = true;
        }
        else
        {
            StartCoroutine(ProcessRequest(response, ProcessModify, GetURI(opType, className + "/" + id), body));
        }
        return response;
    }

    /// <summary>
    /// Success is judged only by whether updatedAt is present.
    /// </summary>
    void ProcessModify(ParseResponse response, Hashtable result)
    {
        if (result.Contains("updatedAt"))
        {
            response.success = true;
            response.errorMessage = "no error";
            response.timeStamp = (string)result["updatedAt"];
        }
        else
        {
            ErrorResponse(response, result);
        }
    }

    /// <summary>
    /// A null or empty id means there is no server row yet, so the object is created; otherwise the
    /// row with that id is updated.
    /// </summary>
    public CreateResponse CreateOrModify(object objectIn, string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return Create(objectIn);
        }

        return Modify(objectIn, id);
    }

    public CreateResponse CreateOrModify(string className, Hashtable h, string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return Create(className, h, ParseOperationType.Normal);
        }
        return Modify(className, id, h, ParseOperationType.Normal);
    }

    /// <summary>
    /// Builds the URI from baseUri directly, without a ParseOperationType.
    /// </summary>
    public ParseResponse Delete(string className, string id)
    {
        ParseResponse response = new ParseResponse();
        string body = "{\"_method\":\"DELETE\"}";

        StartCoroutine(ProcessRequest(response, ProcessDelete, baseUri + className + "/" + id, body));
        return response;
    }

    /// <summary>
    /// Only an empty JSON object counts as success; any other reply goes through ErrorResponse.
    /// </summary>
    void ProcessDelete(ParseResponse response, Hashtable result)
    {
        if (result.Count == 0)
        {
            response.success = true;
            response.errorMessage = "no error";
        }
        else
        {
            ErrorResponse(response, result);
        }
    }


    /// <summary>
    /// A limit of 0 with count set asks for the total only. GenerateHash keeps a zero limit, since
    /// it leaves out only negative ones.
    /// </summary>
    public QueryResponse Count(string className)
    {
        ParseQuery query = new ParseQuery();
        query.limit = 0;
        query.count = true;
        return Query(className, query);
    }


    public QueryResponse Query(string className, ParseQuery query)
    {
        return Query(className, query, ParseOperationType.Normal);
    }

    /// <summary>
    /// The query's fields go into the POST body next to _method GET, rather than into the URL.
    /// </summary>
    public QueryResponse Query(string className, ParseQuery query, ParseOperationType opType)
    {
        QueryResponse response = new QueryResponse();
        Hashtable h = query.GenerateHash();
        h["_method"] = "GET";
        string body = MiniJSON.jsonEncode(h);

        if (body == null)
        {
            response.success = false;
            response.errorMessage = "unable to parse object to json";
            response.ready = true;
        }
        else
        {
            StartCoroutine(ProcessRequest(response, ProcessQuery, GetURI(opType, className), body));
        }
        return response;

    }

    /// <summary>
    /// Success is assumed first and then revoked when the reply has an error key. The count arrives
    /// as a JSON number decoded as a double and is truncated to long, so 42.0 becomes 42. Rows that
    /// are not hashtables are logged but still kept in results.
    /// </summary>
    void ProcessQuery(ParseResponse response, Hashtable result)
    {
        QueryResponse queryResponse = (QueryResponse)response;
        queryResponse.success = true;
        queryResponse.errorMessage = "no error";
        if (result.Contains("count"))
        {
            if (result["count"] is double)
            {
                queryResponse.count = (long)(double)result["count"];
            }
        }

        if (result.Contains("results"))
        {
            ArrayList resultArray = (ArrayList)result["results"];
            foreach (object resultEntry in resultArray)
            {
                if (resultEntry.GetType() != typeof(Hashtable))
                {
                    GeneratedPlugin.DebugLogError("we are expection a hashtable!");
                }
            }

            queryResponse.results = resultArray;
        } 
        if(result.Contains("error"))    
        {
            ErrorResponse(queryResponse, result);
            queryResponse.success = false;
        }
    }

    public delegate void ProcessDelegate(ParseResponse response, Hashtable result);
    /// <summary>
    /// Every request is a POST of UTF-8 JSON, and the _method field in the body carries the
    /// intended verb. TimeoutRequest runs alongside, and whichever side sets ready first wins. If
    /// the timeout fired first, the reply is ignored here and the response keeps its timeout error.
    /// </summary>
    IEnumerator ProcessRequest(ParseResponse response, ProcessDelegate processdelegate, string uri, string body)
    {
        Hashtable headers = new Hashtable();
        headers.Add("X-Parse-Application-Id", applicationId);
        headers.Add("X-Parse-REST-API-Key", restApiKey);
        headers.Add("Content-Type", "application/json");
        if (!string.IsNullOrEmpty(parseAccessToken))
        {
            headers.Add("X-Parse-Session-Token", parseAccessToken);
        }
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        WWW webRequest = new WWW(uri, bytes, headers);
        StartCoroutine(TimeoutRequest(response, webRequest));
        yield return webRequest;

        if (!response.ready)
        {
            if (webRequest.error != null)
            {
                response.errorMessage = webRequest.error;
            }
            else
            {
                // A reply that does not decode to a JSON object is reported as non-JSON; its text
                // is appended only when it is shorter than 2000 characters.
                Hashtable result = MiniJSON.jsonDecode(webRequest.text) as Hashtable;
                if (result == null)
                {
                    response.errorMessage = "response returned non-json content\n";
                    if(webRequest.text.Length < 2000)
                    {
                        response.errorMessage += webRequest.text;
                    }
                }
                else
                {
                    processdelegate(response, result);
                }
            }
            // ready is set only after the delegate has filled success and payload, so a poller
            // never sees a half-filled response.
            response.ready = true;
            webRequest.Dispose();
        }
    }

    /// <summary>
    /// After timeoutTime seconds, a response that is still pending is marked failed with a timeout
    /// message and its request is disposed; success stays false.
    /// </summary>
    IEnumerator TimeoutRequest(ParseResponse response, WWW webRequest)
    {
        yield return new WaitForSeconds(timeoutTime);
        if (!response.ready)
        {
            response.errorMessage = "web request timed out";
            response.ready = true;
            webRequest.Dispose();
        }
    }

    /// <summary>
    /// Builds an instance by reflection and copies each public field whose JSON key exists and
    /// whose value is non-null. Values of the exact field type are assigned as they are. An int
    /// field given a double, which is how JSON numbers decode, is converted with Convert.ToInt32,
    /// so 7.0 becomes 7. Any other type mismatch is logged and leaves the field at its default.
    /// Missing keys are logged as errors, except for a field named password.
    /// </summary>
    public static object ConvertHashtableToObject(Hashtable h, Type type)
    {
        object returnObj = Activator.CreateInstance(type);

        FieldInfo[] fields = type.GetFields();

        foreach (FieldInfo f in fields)
        {
            if (f.IsPublic)
            {
                if (h.ContainsKey(f.Name))
                {
                    object hashObject = h[f.Name];
                    if (hashObject == null)
                    {
                        continue;
                    }

                    if (f.FieldType != hashObject.GetType())
                    {
                        if (f.FieldType == typeof(int) && hashObject.GetType() == typeof(double))
                        {
                            f.SetValue(returnObj, Convert.ToInt32(hashObject));
                        }
                        else
                        {
                            GeneratedPlugin.DebugLogError("Field value mismatch for field " + f.Name);
                        }
                    }
                    else
                    {
                        f.SetValue(returnObj, hashObject);
                    }
                }
                else
                {
                    if (f.Name != "password")
                    {
                        GeneratedPlugin.DebugLogError("can't find member " + f.Name);
                    }
                }
            }
        }
        return returnObj;
    }

    /// <summary>
    /// Same mapping as the Type-based overload, but for a type known at compile time; missing keys
    /// are logged only as warnings.
    /// </summary>
    public static T ConvertHashtableToObject<T>(Hashtable h)
        where T : new()
    {
        T returnObj = new T();

        Type t = typeof(T);

        FieldInfo[] fields = t.GetFields();

        foreach (FieldInfo field in fields)
        {
            if (field.IsPublic)
            {
                if (h.ContainsKey(field.Name))
                {
                    object hashObject = h[field.Name];
                    if (hashObject == null)
                    {
                        continue;
                    }

                    if (field.FieldType != hashObject.GetType())
                    {
                        if (field.FieldType == typeof(int) && hashObject.GetType() == typeof(double))
                        {
                            field.SetValue(returnObj, Convert.ToInt32(hashObject));
                        }
                        else
                        {
                            GeneratedPlugin.DebugLogError("Field value mismatch for field " + field.Name);
                        }
                    }
                    else
                    {
                        field.SetValue(returnObj, hashObject);
                    }
                }
                else
                {
                    if (field.Name != "password")
                    {
                        GeneratedPlugin.DebugLogWarning("can't find member " + field.Name);
                    }
                }
            }
        }
        return returnObj;
    }

    /// <summary>
    /// Each entry is cast to Hashtable, so an entry of any other type throws InvalidCastException.
    /// </summary>
    public static List<T> ConvertArrayListToObjectList<T>(ArrayList array_list) 
        where T : new()
    {
        List<T> obj_list = new List<T>();
        foreach(object obj in array_list)
        {
            obj_list.Add(ParseInterface.ConvertHashtableToObject<T>((Hashtable)obj));
        }
        return obj_list;
    }

    /// <summary>
    /// Normal appends the class path to baseUri. Login and User use their fixed URIs and ignore
    /// stringIn. Any other value is logged and yields an empty URI.
    /// </summary>
    static string GetURI(ParseOperationType opType, string stringIn)
    {
        string uri = string.Empty;

        switch (opType)
        {
            case ParseOperationType.Normal: uri = baseUri + stringIn; break;
            case ParseOperationType.Login: uri = loginUri; break;
            case ParseOperationType.User: uri = userUri; break;
            default: GeneratedPlugin.DebugLogError("Unknown type!"); break;
        }
        return uri;
    }

    /// <summary>
    /// Fire-and-forget create: it retries on failure and logs only after the last attempt.
    /// </summary>
    public void StoreObject(object o)
    {
        StoreObjectData sod = new StoreObjectData();
        sod.o = o;
        StartCoroutine(StoreObject(sod));
    }

    /// <summary>
    /// Carries the object and its attempt count across the restarted coroutines.
    /// </summary>
    class StoreObjectData
    {
        public int tries;
        public object o;
    }

    IEnumerator StoreObject(StoreObjectData storeobjectdata)
    {
        // tries is incremented before each create, so once the third attempt fails (tries == 3) no
        // further attempt starts: three attempts in all.
        storeobjectdata.tries++;
        CreateResponse response = Create(storeobjectdata.o);
        while (!response.ready)
        {
            yield return 0;
        }

        if (!response.success)
        {
            if (storeobjectdata.tries < 3)
            {
                // Each retry runs as a fresh coroutine with the same data, without any delay.
                StartCoroutine(StoreObject(storeobjectdata));
            }
            else
            {
                GeneratedPlugin.DebugLogError("failed to store object of type " + storeobjectdata.o.GetType() + " " + response.errorMessage);
            }
        }
    }
}
