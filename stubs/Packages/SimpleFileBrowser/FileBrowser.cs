// Stand-in for SimpleFileBrowser: the load dialog is a root object "SimpleFileBrowser" with an input
// "Path" (the file to pick, which a command types), a "Select" and a "Cancel" button. Select hands over
// the path if the file exists and passes the filters; otherwise the dialog stays open and says why.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleFileBrowser
{
    public static class FileBrowser
    {
        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();

        public enum PickMode { Files, Folders, FilesAndFolders }

        public class Filter
        {
            public readonly string name;
            public readonly string[] extensions;

            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = extensions.Select(e => e.ToLowerInvariant()).ToArray();
            }
        }

        static Filter[] filters = new Filter[0];
        static bool showAllFiles = true;
        static GameObject dialog;

        static FileBrowser() => UnityEngine.Host.Engine.Resetting += () => SetFilters(true);

        public static bool IsOpen => dialog != null;

        public static void SetFilters(bool showAllFilesFilter, params Filter[] filters)
        {
            showAllFiles = showAllFilesFilter;
            FileBrowser.filters = filters ?? new Filter[0];
        }

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode = PickMode.Files, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            if (IsOpen) return false;
            dialog = new GameObject("SimpleFileBrowser");
            Add<Text>("Title").text = title;
            var path = Add<InputField>("Path");
            path.text = initialPath != null && initialFilename != null ? Path.Combine(initialPath, initialFilename) : "";
            var message = Add<Text>("Message");
            var select = Add<Button>("Select");
            select.gameObject.AddComponent<Text>().text = loadButtonText;
            select.onClick.AddListener(() =>
            {
                var picked = path.text.Trim();
                var problem = Check(picked, pickMode);
                if (problem != null)
                {
                    message.text = problem;
                    return;
                }
                Close();
                // allowMultiSelection is ignored here, so the callback always gets exactly one
                // full path. SimpleFileBrowser lets several be picked when it is true.
                onSuccess?.Invoke(new[] { Path.GetFullPath(picked) });
            });
            Add<Button>("Cancel").onClick.AddListener(() =>
            {
                Close();
                onCancel?.Invoke();
            });
            return true;
        }

        static string Check(string picked, PickMode mode)
        {
            if (picked.Length == 0) return "ファイルを選択してください";
            var isFolder = Directory.Exists(picked);
            if (!isFolder && !File.Exists(picked)) return "見つかりません: " + picked;
            if (isFolder && mode == PickMode.Files) return "ファイルを選択してください";
            if (!isFolder && mode == PickMode.Folders) return "フォルダーを選択してください";
            var extension = Path.GetExtension(picked).ToLowerInvariant();
            if (!isFolder && !showAllFiles && filters.Length > 0 && !filters.Any(f => f.extensions.Contains(extension)))
                return "この種類のファイルは選べません: " + extension;
            return null;
        }

        static T Add<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(dialog.transform, false);
            return go.AddComponent<T>();
        }

        static void Close()
        {
            UnityEngine.Object.Destroy(dialog);
            dialog = null;
        }
    }
}
