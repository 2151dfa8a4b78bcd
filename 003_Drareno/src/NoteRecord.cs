/*
 * Pairs a note ID with a title, a description and a CommandHandler group, exposed through a Title
 * property and get/set methods; note that the constructor takes description before title.
 */
using System;

public sealed class NoteRecord
{
    private Guid id;
    private string title;
    private CommandHandler group;
    private string description;

    public NoteRecord(Guid id, string description, string title, CommandHandler group)
    {
        this.id = id;
        this.title = title;
        this.group = group;
        this.description = description;
    }

    public Guid GetId()
    {
        return id;
    }

    public void SetId(Guid value)
    {
        id = value;
    }

    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    public void SetGroup(CommandHandler value)
    {
        group = value;
    }

    public CommandHandler GetGroup()
    {
        return group;
    }

    public string GetDescription()
    {
        return description;
    }

    public void SetDescription(string value)
    {
        description = value;
    }
}
