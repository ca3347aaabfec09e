/*
 * Runs an NPC conversation as an interaction. It opens a cinematic, plays startDialog, and starts
 * a coroutine that goes through the phrases in order. For each phrase it sets the dialog's timing
 * and localized text, starts the phrase's Interactor, waits showDelay, shows the dialog and waits
 * for it to close, then may stop that Interactor or wait for it to finish. Setting
 * terminateInteraction, at the end of the sequence or from OnEndInteraction, prevents further
 * phrases. Ending also ends unfinished phrase interactors, closes the cinematic and plays
 * endDialog.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class DialogPhrase
{
    [LocalizedText]
    public string message;
    public float showDelay;
    public float autoSkipTime;
    public float closeButtonDelay;
    public bool waitInteractorEnd;
    public bool stopInteractor;
    public Interactor interactor;
}

public class NPCDialog : InteractObject
{
    public DialogPhrase[] sentences;
    public UIAutoCloseDialog dialog;
    public Interactor startDialog;
    public Interactor endDialog;
    private int currentSentence;

    protected override void Awake()
    {
        base.enabled = false;
    }

    protected override void OnStartInteraction(Invector.vCharacter character)
    {
        GameController.instance.StartCinematic(false, false, this);
        base.StartCoroutine(this.UpdateDialogSequence());
        if (this.startDialog != null)
        {
            this.startDialog.Play();
        }
    }

    protected override void OnEndInteraction()
    {
        this.terminateInteraction = true;
        for (int i = 0; i < this.sentences.Length; i++)
        {
            if (this.sentences[i].interactor != null && !this.sentences[i].interactor.terminated)
            {
                this.sentences[i].interactor.EndInteraction();
            }
        }
        GameController.instance.EndCinematic(this);
        if (this.endDialog != null)
        {
            this.endDialog.Play();
        }
    }

    private IEnumerator UpdateDialogSequence()
    {
        int sentenceIndex = 0;
        // terminateInteraction is checked only between phrases, so ending mid-phrase still lets
        // the current phrase's waits run out.
        while (sentenceIndex < this.sentences.Length && !this.terminateInteraction)
        {
            DialogPhrase sentence = this.sentences[sentenceIndex];
            this.dialog.autoCloseDelay = sentence.autoSkipTime;
            this.dialog.closeButtonDelay = sentence.closeButtonDelay;
            this.dialog.message.text = Localizations.GetText(sentence.message);
            if (sentence.interactor != null)
            {
                // The Interactor starts before showDelay. With showDelay 2, its timeline runs two
                // seconds before the text appears.
                sentence.interactor.Play();
            }
            if (sentence.showDelay > 0f)
            {
                yield return new WaitForSeconds(sentence.showDelay);
            }
            this.dialog.Show();
            while (this.dialog.isOpen)
            {
                yield return null;
            }
            // Stopping happens only after the dialog has closed, so the Interactor plays for as
            // long as the text is shown.
            if (sentence.stopInteractor && sentence.interactor != null)
            {
                sentence.interactor.Stop();
            }
            if (sentence.waitInteractorEnd && sentence.interactor != null)
            {
                while (!sentence.interactor.terminated)
                {
                    yield return null;
                }
            }
            sentenceIndex++;
        }
        this.terminateInteraction = true;
    }
}
