/*
 * Loads images for a list of course items in parallel, with at most eight loads running at once
 * through a shared semaphore. In share-ride mode each item loads its avatar and thumbnail;
 * otherwise it loads only the thumbnail.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;


public class CourseLoaderHelper : MonoBehaviour
{
    public static SemaphoreSlim semaphore;

    public async Task DownloadListImageAsync(List<UIItemListCourse> listCourse)
    {
        // The shared static semaphore is created once, so the limit of 8 is counted across calls.
        if (semaphore == null)
            semaphore = new SemaphoreSlim(8, 8);
        var tasks = new List<Task>();
        for (int i = 0; i < listCourse.Count; i++)
        {
            // The mode is read again for each item rather than once for the whole list.
            if (jp.co.galvivio.Application.RoomManagement.RoomManager.mode == (int)RoomMode.ShareRide)
                tasks.Add(LoadShareRide(listCourse[i]));
            else
                tasks.Add(LoadTrainning(listCourse[i]));

        }
        await Task.WhenAll(tasks);

    }

    /// <summary>
    /// The semaphore must already exist, since only DownloadListImageAsync creates it; one slot
    /// covers both loads of an item.
    /// </summary>
    public async Task LoadShareRide(UIItemListCourse course)
    {
        await semaphore.WaitAsync();
        try
        {
            await Task.WhenAll(new List<Task>() { course.LoadAvatar(), course.LoadThumbanil() });
        }
        finally
        {
            // The slot is returned even when a load throws.
            semaphore.Release(1);
        }
    }

    public async Task LoadTrainning(UIItemListCourse course)
    {
        await semaphore.WaitAsync();
        try
        {
            await Task.WhenAll(new List<Task>() { course.LoadThumbanil() });
        }
        finally
        {
            semaphore.Release(1);
        }
    }
}
