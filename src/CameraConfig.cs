/*
 * Loads per-course camera poses from a JSON TextAsset and hands back the pose for one of four
 * yaws. It can also write the live camera pose back to a JSON file. The constructor parses every
 * entry into a dictionary keyed by course id and yaw, and fills four slots for the current course:
 * back, front, left and right. GetConfig picks a slot by the camera's current yaw or by a given
 * yaw. SaveConfigToFile rebuilds the whole data array from the dictionary, and SetViewTransform
 * must run before it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using SimpleJSON;
using System.IO;

public class CameraConfig
{
    private string courseId;

    private RotationBehaviorProperties _defaultProperty;
    private RotationBehaviorProperties _setUpProperty;

    private RotationBehaviorProperties _setUpBackProperty;
    private RotationBehaviorProperties _setUpFrontProperty;
    private RotationBehaviorProperties _setUpLeftProperty;
    private RotationBehaviorProperties _setUpRightProperty;

    private TextAsset _configFile;
    private Transform _cameraTransform;
    private Transform _viewTransform;

    /// <summary>
    /// Keyed by course id and yaw. Dictionary.Add throws on a duplicate key, so the JSON may hold
    /// only one entry per course and cameraRotation y, and LoadConfig may not run twice on one
    /// instance.
    /// </summary>
    Dictionary<KeyValuePair<string,float>, RotationBehaviorProperties> _cameraConfigDictionary;

    JSONNode _node;

    /// <summary>
    /// Appended to Application.dataPath to form the path SaveConfigToFile writes. Reading always
    /// comes from the TextAsset passed in.
    /// </summary>
    const string _configFilePath = "/Resources/CameraConfig.json";
    private string filePath;

    public CameraConfig(string courseId, RotationBehaviorProperties defaultProperty, TextAsset configFile, Transform cameraTransform)
    {
        this.courseId = courseId;

        _defaultProperty = defaultProperty;
        _configFile = configFile;
        _cameraTransform = cameraTransform;
        _cameraConfigDictionary = new Dictionary<KeyValuePair<string, float>, RotationBehaviorProperties>();
        filePath = Application.dataPath + _configFilePath;
        LoadConfig();
    }

    /// <summary>
    /// Must be called before SaveConfigToFile, which reads _viewTransform.localPosition and throws
    /// on null.
    /// </summary>
    public void SetViewTransform(Transform viewTransform)
    {
        _viewTransform = viewTransform;
    }

    public void LoadConfig()
    {
        // Each entry under "data" needs a courseID plus three-element cameraPosition,
        // cameraRotation and viewPosition arrays.
        _node = JSON.Parse(_configFile.text);

        foreach(KeyValuePair<string, JSONNode> kvp in _node["data"])
        {
            RotationBehaviorProperties rbp = new RotationBehaviorProperties();
            JSONNode cameraPositionNode = kvp.Value["cameraPosition"];
            JSONNode cameraRotationNode = kvp.Value["cameraRotation"];
            JSONNode viewPositionNode = kvp.Value["viewPosition"];

            rbp.cameraPosition = new Vector3((float)cameraPositionNode[0], (float)cameraPositionNode[1], (float)cameraPositionNode[2]);
            rbp.cameraRot = new Vector3((float)cameraRotationNode[0], (float)cameraRotationNode[1], (float)cameraRotationNode[2]);
            rbp.viewPosition = new Vector3((float)viewPositionNode[0], (float)viewPositionNode[1], (float)viewPositionNode[2]);

            _cameraConfigDictionary.Add(new KeyValuePair<string, float>((string)kvp.Value["courseID"],rbp.cameraRot.y), rbp);

            // Only this course's entries fill the slots, matched by exact yaw: 180 is back, 0 is
            // front, 90 is left and 270 is right. Entries at other yaws stay only in the
            // dictionary.
            if(kvp.Value["courseID"] == courseId)
            {
                if(rbp.cameraRot.y == 180)
                {
                    _setUpProperty = rbp;
                    _setUpBackProperty = rbp;
                }
                else if(rbp.cameraRot.y == 0)
                {
                    _setUpFrontProperty = rbp;
                }
                else if(rbp.cameraRot.y == 90)
                {
                    _setUpLeftProperty = rbp;
                }
                else if (rbp.cameraRot.y == 270)
                {
                    _setUpRightProperty = rbp;
                }
            }
        }

        Debug.Log("SHOW  : " + (_setUpBackProperty == null).ToString() + "/" + (_setUpFrontProperty == null).ToString() + "/" + (_setUpLeftProperty == null).ToString() + "/" + (_setUpRightProperty == null).ToString() + "/");
    }

    /// <summary>
    /// Picks the slot by the camera's current local yaw, using exact float matching. Unity reports
    /// yaw in 0 to 360, so a rotation of -90 reads as 270, while 179.99 falls to default and
    /// returns null. Only the back slot falls back to the default property.
    /// </summary>
    public RotationBehaviorProperties GetConfig()
    {
        float roty = _cameraTransform.localEulerAngles.y;

        switch(roty)
        {
            case 180:
                if (_setUpBackProperty != null)
                    return _setUpBackProperty;
                else
                    return _defaultProperty;
            case 0:
                if (_setUpFrontProperty != null)
                    return _setUpFrontProperty;
                else
                    return null; //SETUP wasnt found
            case 90:
                if (_setUpLeftProperty != null)
                    return _setUpLeftProperty;
                else
                    return null;//SETUP wasnt found
            case 270:
                if (_setUpRightProperty != null)
                    return _setUpRightProperty;
                else
                    return null;//SETUP wasnt found
            default:
                    return null;//SETUP wasnt found
        }

    }

    /// <summary>
    /// Same lookup by a caller-given yaw, but with no default fallback, so a missing back slot
    /// returns null here.
    /// </summary>
    public RotationBehaviorProperties GetConfig(int ver)
    {
        Debug.Log(string.Format("SHOW  {0}: ",ver) + (_setUpBackProperty == null).ToString() + "/" + (_setUpFrontProperty == null).ToString() + "/" + (_setUpLeftProperty == null).ToString() + "/" + (_setUpRightProperty == null).ToString() + "/");
        switch (ver)
        {

            case 0:
                if (_setUpFrontProperty != null)
                    return _setUpFrontProperty;
                else
                    return null; //SETUP wasnt found
            case 90:
                if (_setUpLeftProperty != null)
                    return _setUpLeftProperty;
                else
                    return null;//SETUP wasnt found
            case 180:
                if (_setUpBackProperty != null)
                    return _setUpBackProperty;
                else
                    return null; //SETUP wasnt found
            case 270:
                if (_setUpRightProperty != null)
                    return _setUpRightProperty;
                else
                    return null;//SETUP wasnt found
            default:
                return null;//SETUP wasnt found
        } 

    }

    /// <summary>
    /// Entries are rewritten from the dictionary. The entry for this course at the camera's current
    /// yaw instead takes the live camera and view transforms. That dictionary entry keeps its
    /// loaded values; only the written JSON carries the new pose.
    /// </summary>
    public void SaveConfigToFile()
    {
        bool foundKey = false, foundConfig = false;
        JSONArray jsonArray = new JSONArray();
        
        foreach(KeyValuePair<KeyValuePair<string, float>, RotationBehaviorProperties> kvp in _cameraConfigDictionary)
        {
            JSONNode _jsonNode = new JSONObject();
            _jsonNode["courseID"] = kvp.Key.Key;
            _jsonNode["cameraPosition"] = kvp.Value.cameraPosition;
            _jsonNode["cameraRotation"] = kvp.Value.cameraRot;
            _jsonNode["viewPosition"] = kvp.Value.viewPosition;

            if (kvp.Key.Key == courseId && kvp.Value.cameraRot.y == _cameraTransform.localEulerAngles.y)
            {
                _jsonNode["cameraPosition"] =  _cameraTransform.localPosition;
                _jsonNode["cameraRotation"] = _cameraTransform.localEulerAngles;
                _jsonNode["viewPosition"] =  _viewTransform.localPosition;
                // foundKey ends true only when the course has entries but none at this yaw. A yaw
                // match always clears it, and once foundConfig is set the else-if no longer fires.
                foundKey = false; foundConfig = true;
            }
            else if (kvp.Key.Key == courseId && !foundConfig) { foundKey = true; foundConfig = true; }
                

            jsonArray.Add(_jsonNode);
        }

        // Example: the course has only a 180 entry and the camera sits at 90, so foundKey is true
        // and a new 90 entry goes into both the dictionary and the array. With no entry for the
        // course at all, foundConfig stays false and the same happens.
        if (foundKey || !foundConfig)
        {
            RotationBehaviorProperties rbp = new RotationBehaviorProperties();
            rbp.cameraPosition = _cameraTransform.localPosition;
            rbp.cameraRot = _cameraTransform.localEulerAngles;
            rbp.viewPosition = _viewTransform.localPosition;

            _cameraConfigDictionary.Add(new KeyValuePair<string, float>(courseId,rbp.cameraRot.y), rbp);

            JSONNode _jsonNode = new JSONObject();
            _jsonNode["courseID"] = courseId;
            _jsonNode["cameraPosition"] = _cameraTransform.localPosition;
            _jsonNode["cameraRotation"] = _cameraTransform.localEulerAngles;
            _jsonNode["viewPosition"] = _viewTransform.localPosition;

            jsonArray.Add(_jsonNode);

        }

        _node["data"] = jsonArray;

        Debug.Log("Writing Files....");
        // WriteAllText replaces the whole file, and it throws if the folder is missing or not
        // writable.
        File.WriteAllText(filePath, _node.ToString());
    }

}
