/*
 * Defines the world-server table. Each row holds an id, address, port, state, user limits and a
 * title, keyed by id. CreateTableRow supplies empty rows of this type.
 */
using System;
using System.Timers;
using UnityEngine;
using Object = UnityEngine.Object;
using static Cyterix.TableService;

public class game_world_server : Table
{
  /// <summary>
  /// A server row's state: open to players, or down for maintenance. A state of 0 or less is a
  /// server the login list leaves out (LoginMainUIComp lists rows with state above 0).
  /// </summary>
  public enum State
  {
    Normal = 1,
    Maintain = 2,
  }

  public class row : TableRow
  {
    public int id;
    public string ip;
    public int port;
    /// <summary>
    /// Compared against the State values; rows with a state of 0 or less are left out of the login
    /// list.
    /// </summary>
    public int state;
    public int max_user;
    public int _current_user;
    public string title;
    public override object GetKey()
    {
      // Boxes the int id as the row key.
      return id;
    }

  }

  public override TableRow CreateTableRow()
  {
    return new row();
  }

  protected override int GetBatchLimit()
  {
    // Tells the Table base that the batch limit is 1.
    return 1;
  }
}
