/*
 * Saves a circuit to a text file as an ambient id followed by one integer piece type per line. It
 * also rebuilds circuits as coroutines run by a SceneCreator, either from such a file or at
 * random. Loading reads the file, applies the first line as the ambient and creates each later
 * piece in order. It then fires the static OnLoadedNext hook and the caller's callback. Random
 * generation tries shuffled pieces one at a time and checks whether the scene grew. When a piece
 * is rejected it backs off by removing pieces and retrying with four fixed pieces, and it closes
 * with the META piece unless the track already loops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
public class SaveCircuit
{
    /// <summary>
    /// Receives the loaded file name, or "Random Circuit" for generated tracks.
    /// </summary>
    public delegate void Callback(string filename);
    /// <summary>
    /// Static hook shared by all callers, invoked after each successful file load and before the
    /// per-call callback.
    /// </summary>
    public static Callback OnLoadedNext;
    public static void SaveToFile(string fileName, List<SceneTrack> circuit, int ambientId)
    {
        // Format example: ambient 2 with pieces of types 5 and 7 gives "2\n5\n7\n", so the ambient
        // takes the first line and the text ends with a newline.
        string text = ambientId + "\n";
        for (int i = 0; i < circuit.Count; i++)
        {
            text += (int)circuit[i].Type + "\n";
        }
        File.WriteAllText(fileName, text);
    }
    public static IEnumerator LoadFile(SceneCreator creator, string filename, Callback callback, bool Persistent = false)
    {
        string location = string.Empty;
        string file = null;
        if (Persistent == true)
        {
            yield return null;
            yield return null;
            location = filename;
            file = File.ReadAllText(location);
        }
        else
        {
            if (Application.isEditor)
            {
                location = "file://" + filename;
            }
            else
            {
                location = filename;
            }

            WWW www = new WWW(location);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                file = www.text;
            }
            www.Dispose();
        }

        if (file != null)
        {
            // Splitting on '\n' leaves a trailing empty entry and any '\r' from CRLF endings; both
            // are skipped below but still advance count.
            string[] ids = file.Split('\n');
            int count = 0;
            foreach (string id in ids)
            {
                if (count == 0)
                {
                    // The first entry must parse as an int; otherwise int.Parse throws and the
                    // coroutine stops.
                    int ambID = int.Parse(id);
                    creator.AmbMgr.SetAmbient(ambID);
                    count++;
                }
                else if (string.IsNullOrEmpty(id) || id == "\r")
                {
                    count++;
                    continue;
                }
                else
                {
                    SceneCreator.PIECES Piece = (SceneCreator.PIECES)int.Parse(id);

                    // SALIDA is skipped without advancing count, so the next piece takes its
                    // index.
                    if (Piece == SceneCreator.PIECES.SALIDA)
                        continue;

                    // Unknown piece ids are logged and skipped, also without advancing count.
                    if (!creator.EditorTracksDictionary.ContainsKey(Piece))
                    {
                        Debug.Log("Error:" + Piece + " not exist");
                        continue;
                    }

                    if (GameSetup.MultiplayerMode == true)
                    {
                        while (NetworkPlayer.LocalPlayer == null)
                        {
                            yield return null;
                        }
                    }

                    // count is the piece index; the ambient line already advanced it, so the first
                    // piece gets 1.
                    creator.CreatePiece(Piece.ToString(), true, count);
                    count++;
                }
            }
            if (OnLoadedNext != null)
            {
                OnLoadedNext(filename);
            }
            if (callback != null)
            {
                callback(filename);
            }
        }
    }
    /// <summary>
    /// Waits each frame until the local network player exists, then hands the ambient id to its
    /// CmdSetAmbient.
    /// </summary>
    public static IEnumerator SetAmbient(int ambientId)
    {
        while (NetworkPlayer.LocalPlayer == null)
        {
            yield return null;
        }
        NetworkPlayer.LocalPlayer.CmdSetAmbient(ambientId);
    }
    /// <summary>
    /// Tries to fill up to numberPieces-1 slots with random pieces, then adds a closing META piece.
    /// The Building animator's Show flag stays on while it works.
    /// </summary>
    public static IEnumerator CreateRandomCircuit(int numberPieces, SceneCreator creator, Callback callback)
    {
        creator.Building.SetBool("Show", true);
        //Remove last circuit IF any
        creator.RemoveAllCircuit();
        bool exit = false;
        bool aborted = false;
        bool isLooping = false;
        // Random.Range with int bounds excludes the upper bound, so the id runs from 0 to
        // ambients.Count-1.
        int ambientId = Random.Range(0, creator.AmbMgr.ambients.Count);
        creator.AmbMgr.SetAmbient(ambientId);
        if (GameSetup.MultiplayerMode == true)
        {
            creator.StartCoroutine(SetAmbient(ambientId));
        }
        //Save Meta id
        TrackItem Meta = null;
        foreach (TrackItem Track in creator.EditorTracks)
        {
            if (Track.PieceType == SceneCreator.PIECES.META)
            {
                Meta = Track;
                break;
            }
        }

        for (int i = 0; i < numberPieces - 1 && exit == false; i++)
        {
            //Reset and shuffle available
            List<TrackItem> available = new List<TrackItem>(creator.EditorTracks);
            // Each slot starts from a fresh shuffled copy of every editor track except META, which
            // is kept for the end.
            available.Remove(Meta);
            available.Shuffle();

            bool inserted = false;
            //TryToInsert

            int CountErrors = 0;
            while (inserted == false && available.Count > 0 && exit == false)
            {
                // Comparing Scene.Count before and after the attempt tells whether CreatePiece
                // accepted the piece.
                int piecesBefore = creator.Scene.Count;
                if (GameSetup.MultiplayerMode == true)
                {
                    while (NetworkPlayer.LocalPlayer == null)
                    {
                        yield return null;
                    }
                }
                //Try create next piece
                creator.CreatePiece(available[0].PieceType.ToString(), true, piecesBefore);
                available.RemoveAt(0);

                //Wait next frame to instantiate and be catch by the colliders
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return null;

                inserted = piecesBefore != creator.Scene.Count;
                // Recovery runs on the first failure in a slot, or on a later failure once the
                // bridge candidates are used up.
                bool isTheFirstError = inserted == false && CountErrors == 0;
                bool isAnotherErrorAndThePosibilitiesAreNotClear = inserted == false && CountErrors > 0 && available.Count == 0;
                if ((isTheFirstError || isAnotherErrorAndThePosibilitiesAreNotClear) == true && (CountErrors >= 0 || CountErrors < 3))
                {
                    // Removes CountErrors+1 pieces from the end: one on the first failure, two on
                    // the second. The slot then retries with RECTA_ELEVACION, RECTA_BAJADA,
                    // CURVA_DER and CURVA_IZQ in shuffled order.
                    for (int index = 0; index < CountErrors + 1; index++)
                    {
                        creator.RemoveLastPiece();
                    }
                    available.Clear();
                    available.Add(creator.EditorTracksDictionary[SceneCreator.PIECES.RECTA_ELEVACION]);
                    available.Add(creator.EditorTracksDictionary[SceneCreator.PIECES.RECTA_BAJADA]);
                    available.Add(creator.EditorTracksDictionary[SceneCreator.PIECES.CURVA_DER]);
                    available.Add(creator.EditorTracksDictionary[SceneCreator.PIECES.CURVA_IZQ]);
                    available.Shuffle();
                    yield return new WaitForEndOfFrame();
                    Debug.Log("Error.Trying to build a bridge");
                    CountErrors++;
                }

                // A fifth recovery ends generation, and exit stops both loops.
                if (CountErrors == 5)
                {
                    Debug.Log("Some much Errors.AbortingCircuit");
                    exit = true;
                    aborted = true;
                }
                else
                {
                    //TO END THE CIRCUIT IF IS COMPLETED

                    isLooping = (creator.Scene[0].PrevNode.transform.position - creator.Scene[creator.Scene.Count - 1].NextNode.transform.position).sqrMagnitude < 0.1f;

                    // The track counts as closed when the squared distance between the first
                    // piece's PrevNode and the last piece's NextNode is under 0.1. No landing
                    // piece is added then.
                    if (isLooping)
                    {
                        Debug.Log("Circuilar Track Done!!");
                        exit = true;
                        aborted = true;
                    }
                }


            }
        }



        //LANDING PIECE
        if ((!exit || aborted == true) && isLooping == false)
        {
            // META is placed as the landing piece whenever the track didn't close. After a normal
            // run it goes on as is; after five failures the last piece is removed first.
            if (!exit)
                Debug.Log("NO ERRORS.Creating LANDING Piece.");
            else
            {
                Debug.Log("ERROR.Creating LANDING Piece but removing the LAST PIECE.");
                creator.RemoveLastPiece();
            }

            creator.CreatePiece(Meta.PieceType.ToString(), true, creator.Scene.Count);
        }

        //End
        creator.Building.SetBool("Show", false);
        if (callback != null)
        {
            callback("Random Circuit");
        }
    }
}
