/*
 * Puts the player into a conversation with an NPC and undoes it afterward. Entry saves, stops
 * effects, freezes the board and camera, and hides the HUD. It deactivates every tagged popup's
 * NPC, hides quest state, and places the board either at a set distance from the NPC or on a child
 * marker. It also picks a side for the dialog camera and turns the NPC and its friends toward the
 * player. The physics step waits for the camera blend to finish, starts the dialogue, and returns
 * to grounded once it stops running. Exit restores orientations, popup NPCs, camera, HUD and quest
 * flags from values stored on entry.
 */
using System;
using Cinemachine;
using UnityEngine;
using Yarn.Unity;

namespace PlayerState
{
    [Serializable]
    public class Talking : State
    {
        public IYarnInteractable interactable { get; set; }
        public bool inCutscene { get; set; }
        
        public SaveData save;
        public float distanceFromNpc;
        public float cameraPitch, cameraYawOffset, cameraDistance;

        bool hasStartedDialog;
        /// <summary>
        /// Indices into popups of the NPCs this state deactivated, valid up to activeCount.
        /// </summary>
        int[] activeIndex;
        int activeCount;
        GameObject[] popups;

        /// <summary>
        /// Rotation of the NPC's Animator before it was turned to face the player.
        /// </summary>
        Quaternion originalOrientation;
        Quaternion[] friendOrientations;
        NPC npc;
        /// <summary>
        /// Board position at entry, used to fade back there when resetAfterConvo is set.
        /// </summary>
        Vector3 originalPosition;

        /// <summary>
        /// The NPC's quest flag, cleared during the conversation and restored on exit.
        /// </summary>
        private bool hasQuest;

        public override void OnStateEnter()
        {
            // Saved on both entry and exit.
            save.Save();
            player.GetComponent<PlayerControllerSaveRestore>().PutRespawnOnCooldown();
            skater.fx.lightningTrail.Stop();
            skater.fx.speedSparkles.Stop();
            skater.fx.speedLines.Stop();
            skater.fx.cardSpot.Stop();
            
            player.hud.HideIslandName();
            player.hud.HideCollectableScore();

            originalPosition = board.body.position;
            board.body.velocity = Vector3.zero;
            board.body.angularVelocity = Vector3.zero;
            board.body.isKinematic = true;
            player.playerCamera.frozen = true;
            player.hud.SetHiddenByState(true);
            skater.SetTalking(true);
            
            popups = GameObject.FindGameObjectsWithTag("PopUp");
            activeIndex = new int[popups.Length];
            // activeCount counts the popups whose NPC was active; exit reactivates only those,
            // using activeIndex.
            activeCount = 0;
            for (int i = 0; i < popups.Length; i++){
                NPC popupParent = popups[i].GetComponentInParent<NPC>();
                if (popupParent.isActive){
                    activeIndex[activeCount] = i;
                    activeCount++;
                    popupParent.isActive = false;
                }
            }

            npc = interactable.transform.GetComponent<NPC>();
            if (npc.questPrompt != null) {
                npc.questPrompt.gameObject.SetActive(false);
            }

            hasQuest = npc.hasQuest;
            npc.hasQuest = false;

            // Prefers the Animator child's position, which is where the character stands, and
            // falls back to the interactable's own position.
            var npcPosition = interactable.transform.GetComponentInChildren<Animator>()?.transform?.position ?? interactable.transform.position;
            var npcToBoard = board.position - npcPosition;
            npcToBoard.y = 0;
            // Flattened to a horizontal unit direction from the NPC to the board, used for
            // placement and camera yaw.
            npcToBoard.Normalize();

            // Without the marker child the board is moved distanceFromNpc along that direction,
            // except for the two NPCs named here, where it stays put.
            if (npc.transform.Find("WizKidStandHere") == null) {
                // move player
                if (npc.name != "EndManager" && npc.name != "Tony") board.body.MovePosition(npcPosition + npcToBoard * distanceFromNpc);

                // choose camera position
                if (interactable.activateCamera != null)
                {
                    interactable.activateCamera.enabled = true;
                    if (interactable.activateCamera.LookAt != null)
                    {
                        // Looks at the point halfway between NPC and board, raised by 2.
                        Vector3 centralLookAt = npcPosition + npcToBoard * distanceFromNpc / 2;
                        centralLookAt.y += 2;
                        // Heading of the NPC-to-board direction in degrees; a direction of (1, 0,
                        // 0) gives 90.
                        float baseYaw = Mathf.Atan2(npcToBoard.x, npcToBoard.z) * Mathf.Rad2Deg;
                        Vector3 position1 = centralLookAt + Quaternion.Euler(cameraPitch, baseYaw + cameraYawOffset, 0) * Vector3.forward * cameraDistance;
                        Vector3 position2 = centralLookAt + Quaternion.Euler(cameraPitch, baseYaw - cameraYawOffset, 0) * Vector3.forward * cameraDistance;

                        Vector3 cameraPosition = player.playerCamera.camera.transform.position;
                        // Two candidate spots sit cameraYawOffset either side of that heading at
                        // cameraPitch and cameraDistance; the one nearer the current player camera
                        // is chosen.
                        Vector3 bestPosition = Vector3.Distance(cameraPosition, position1) < Vector3.Distance(cameraPosition, position2) ? position1 : position2;
                        interactable.activateCamera.transform.position = bestPosition;
                    }
                }
            } else {
                // With a marker, it is turned to face the average position of the NPC and its
                // friends at the marker's height; an NPC at x 0 with one friend at x 4 gives x 2.
                var kidPos = npc.transform.Find("WizKidStandHere");
                var target = npc.transform.position;
                if (npc.friends.Length != 0) {
                    for (int i = 0; i < npc.friends.Length; i++) {
                        target += npc.friends[i].transform.position;
                    }
                    target /= (npc.friends.Length + 1);
                }
                target.y = kidPos.position.y;
                kidPos.LookAt(target);

                // The board is raised 0.1 above the marker and takes its rotation.
                board.body.position = kidPos.position + new Vector3(0, .1f, 0);
                board.body.rotation = kidPos.rotation;
                
                skater.TalkingSetLookAt();

                if (interactable.activateCamera != null)
                {
                    interactable.activateCamera.enabled = true;
                }
            }

            // The Animator turns only around its own height toward the board, or toward the marker
            // when present; rotations are stored first so exit can restore them.
            if (npc.facePlayerWhenTalkedTo) {
                var playerPos = board.transform;
                if (npc.transform.Find("WizKidStandHere") != null) {
                    playerPos = npc.transform.Find("WizKidStandHere");
                }
                var target = new Vector3(playerPos.position.x, npc.GetComponentInChildren<Animator>().transform.position.y, playerPos.position.z);
                originalOrientation = npc.GetComponentInChildren<Animator>().transform.rotation;
                npc.GetComponentInChildren<Animator>().transform.LookAt(target);

                if (npc.friends.Length != 0) {
                    friendOrientations = new Quaternion[npc.friends.Length];
                    for (int i = 0; i < npc.friends.Length; i++) {
                        friendOrientations[i] = npc.friends[i].GetComponentInChildren<Animator>().transform.rotation;
                        // Each friend looks at the same spot at its own height, so it stays level.
                        target.y = npc.friends[i].GetComponentInChildren<Animator>().transform.position.y;
                        npc.friends[i].GetComponentInChildren<Animator>().transform.LookAt(target);
                    }
                }
            }

            if (interactable.name == "Tony") {
                TutorialTaskManager.CompleteTask(TutorialTask.TalkToTony);
            }
            // Makes the physics step wait for the camera blend before the dialogue starts.
            hasStartedDialog = false;
        }
        
        public override void OnStateExit()
        {
            save.Save();
            if (npc.facePlayerWhenTalkedTo) {
                // Only the rotation is put back; the position is kept as is.
                npc.GetComponentInChildren<Animator>().transform.SetPositionAndRotation(npc.GetComponentInChildren<Animator>().transform.position, originalOrientation);
                // Friend rotations are restored only when the stored array matches the current
                // friend count.
                if (npc.friends.Length != 0 && friendOrientations != null && friendOrientations.Length == npc.friends.Length) {
                    for (int i = 0; i < npc.friends.Length; i++) {
                        npc.friends[i].GetComponentInChildren<Animator>().transform.SetPositionAndRotation(npc.friends[i].GetComponentInChildren<Animator>().transform.position, friendOrientations[i]);
                    }
                }
            }
            // Reactivates only the NPCs this state deactivated on entry.
            for (int i = 0; i < activeCount; i++){
                if (popups[activeIndex[i]].GetComponentInParent<NPC>() != null){
                    popups[activeIndex[i]].GetComponentInParent<NPC>().isActive = true;
                }
            }

            board.body.isKinematic = false;
            player.playerCamera.frozen = false;
            player.GetComponent<PlayerControllerSaveRestore>().PutRespawnOnCooldown();
            player.hud.SetHiddenByState(false);
            // The NPC just talked to is reactivated as well.
            interactable.transform.GetComponent<NPC>().isActive = true;
            if (interactable.activateCamera != null)
            {
                interactable.activateCamera.enabled = false;
            }
            if (player.resetAfterConvo)
            {
                // A one-shot request: fade back to the position saved on entry, then clear the
                // flag.
                player.fadeToLocation(originalPosition);
                player.resetAfterConvo = false;
            }

            npc.hasQuest = hasQuest;
            // When the quest was marked to finish, the restored flag is overridden to false and
            // the marker is cleared.
            if (npc.toFinishQuest) {
                npc.hasQuest = !npc.toFinishQuest;
                npc.toFinishQuest = false;
            }

            skater.SetTalking(false);
        }
        
        public override void OnStateFixedUpdate()
        {
            if (!hasStartedDialog)
            {
                // Dialogue starts only after the camera stops blending; once it has started, its
                // end returns the player to grounded.
                if (!player.playerCamera.isBlending)
                {
                    hasStartedDialog = true;
                    player.dialogueRunner.StartDialogue(interactable.dialogueNode);
                }
            }
            else if (!player.dialogueRunner.isDialogueRunning)
            {
                player.SetState(player.groundedState);
            }
        }
    }
}
