/*
 * Keeps the blocks held by a BlockManager in step with a cloud store under "blockstock", tracking
 * a version number. Init must get a non-null manager before StartSynchronize does anything. The
 * first start downloads and then uploads at once, and a timer repeats both steps every five
 * minutes while no upload has failed. Download passes the reply to ParseCloudData, which merges it
 * into the manager. Upload sends the sort order, changed self blocks and removed ids, then takes
 * the server's version.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Google.Protobuf;
using Weldalio.Api.Web;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Api.Web.JalsavanCloud;
using WeldalioNext.Glue;

namespace Weldalio.Sdk.SelfBlock
{
  internal class CloudBlock
  {
    /// <summary>
    /// Set when an upload fails or is refused for a negative Version; while set, timer ticks do
    /// nothing and StopSynchronize retries the upload.
    /// </summary>
    private bool _isUploadError;
    private bool _isDownloading;
    /// <summary>
    /// Held while Upload builds its request and while ParseCloudData applies a reply, so the two
    /// never touch the manager at the same time.
    /// </summary>
    private readonly object _sync = new();
    private System.Threading.Timer _timer;

    private enum Status
    {
      Unknown,
      Initial,
      Running,
      Stopped
    }

    /// <summary>
    /// Stays Unknown until Init gets a non-null manager; StartSynchronize returns at once while
    /// Unknown or Running.
    /// </summary>
    private Status _status;

    public CloudBlock()
    {
    }

    private BlockManager _blockManager;

    public void Init(BlockManager manager, long version, string sortStr)
    {
      if (manager != null)
      {
        _blockManager = manager;
        Version = version;
        SortStr = sortStr;
        _status = Status.Initial;
      }
    }

    /// <summary>
    /// Sent with each poll and push, and replaced by a newer version from either reply.
    /// </summary>
    public long Version { get; private set; }

    public List<int> SortList { get; private set; } = new();

    public string SortStr { get; private set; }

    public event SynchronizeChangedEventHandler SynchronizeChanged;

    public async Task StartSynchronize()
    {
      if (_status == Status.Unknown || _status == Status.Running)
      {
        return;
      }

      // Only the first start after Init syncs at once; a restart after StopSynchronize just
      // reschedules the timer.
      if (_status == Status.Initial)
      {
        _status = Status.Running;
        await Download();
        await Upload();
      }

      // The timer is created only once; Change then makes it fire every 300000 ms, starting five
      // minutes from now.
      _timer ??= new System.Threading.Timer(CloudTimerCallback_Elapsed, this, 5000, -1);
      _timer.Change(300000, 300000);
    }

    public void StopSynchronize()
    {
      if (_timer != null)
      {
        _status = Status.Stopped;
        // The timer is not disposed: one last tick is scheduled five seconds later, with no
        // repeat.
        _timer.Change(5000, -1);
        Logger.Info("StopSynchronize");
        if (_isUploadError)
        {
          Upload();
        }
      }
    }

    private async void CloudTimerCallback_Elapsed(object cloud)
    {
      if (!_isUploadError)
      {
        await Download();
        await Upload();
      }
    }

    public async Task Download()
    {
      if (_isDownloading)
      {
        return;
      }

      try
      {
        _isDownloading = true;
        CloudRespondData response = await DataCenter.Current.UserToken.Info.PollCloudDataAsync("blockstock", "/", Version);
        // The flag is cleared before parsing, so a new poll may start while this reply is still
        // being merged.
        _isDownloading = false;
        ParseCloudData(response);
      }
      catch (Exception e)
      {
        _isDownloading = false;
        Logger.Warning(e.Message + e.StackTrace);
      }
    }

    public async Task Upload()
    {
      try
      {
        if (Version < 0)
        {
          _isUploadError = true;
          return;
        }

        var uploadRequest = new UploadRequest();
        CloudRespondData response;

        lock (_sync)
        {
          // The order goes up as its own entry; for ids 10 and 255 in that order the string is
          // "A,FF".
          if (_blockManager.IsBlockListChanged)
          {
            var orderFile = new EntityFile
            {
              Id = ByteString.CopyFrom(new byte[] { 8, 0x00 }),
              Version = Version
            };
            string sortStr = string.Join(",", _blockManager.AllBlocks().Select(b => b.Id.ToString("X")).ToList());
            SortStr = sortStr;
            var yuanShuJu = new EntityFileValue_YuanShuJu { Sortstr = sortStr };
            orderFile.Value = yuanShuJu.ToByteString();
            uploadRequest.File.Add(orderFile);
          }

          foreach (var block in _blockManager.ChangedBlocks())
          {
            if (block.IsSelfBlock)
            {
              var file = new EntityFile()
              {
                Id = new EntityFileId { Sn = block.Id }.ToByteString(),
                Version = block.Version
              };
              // One market entry per security, in the same order as the codes and empty for a bad
              // market; codes X1 and X2 with old ids 1 and 2 give "X1|X2,1|2".
              var convert = string.Join("|", block.Securities.Select(t => t.Market.IsBad ? string.Empty : t.Market.Info.OldID.ToString()).ToList());
              string context = string.Join("|", block.Securities.Select(t => t.Code.ToString()).ToList()) + "," + convert;
              file.Value = new EntityFileValue()
              {
                Ln = block.Name.ToGarvitiaBase64Code(),
                Xn = block.XN.ToGarvitiaBase64Code(),
                Context = context
              }.ToByteString();
              uploadRequest.File.Add(file);
            }
          }

          // Deleted ids go up as entries with an empty name, XN and context.
          foreach (var rid in _blockManager.RemovedIds)
          {
            var file = new EntityFile()
            {
              Id = new EntityFileId { Sn = rid }.ToByteString(),
              Value = new EntityFileValue
              {
                Ln = string.Empty,
                Xn = string.Empty,
                Context = string.Empty
              }.ToByteString()
            };
            uploadRequest.File.Add(file);
          }

          if (uploadRequest.File.Count <= 0)
          {
            return;
          }
        }

        response = 
          await DataCenter.Current.UserToken.Info.PushCloudDataAsync("blockstock", "/", Version, "testFileList", uploadRequest.ToByteArray());

        // Success needs HTTP 200 and a positive version; otherwise the change marks stay set for a
        // later upload.
        if (response.Code != HttpStatusCode.OK || response.Version <= 0)
        {
          _isUploadError = true;
          return;
        }

        Version = response.Version;
        _blockManager.ResetChangeMark();
        _isUploadError = false;
      }
      catch (Exception e)
      {
        Logger.Warning(e.Message + e.StackTrace);
        _isUploadError = true;
      }
    }

    private void ParseCloudData(CloudRespondData data)
    {
      List<int> ids;
      lock (_sync)
      {
        try
        {
          // Only newer replies are applied: with Version 7, a reply at version 7 is ignored.
          if (data.Code != HttpStatusCode.OK || data.Version <= Version)
          {
            return;
          }

          Version = data.Version;
          ids = new List<int>();
          var bOrder = false;
          foreach (var file in data.files)
          {
            // Null ids, and ids whose UTF-8 text is made only of digits, letters and punctuation,
            // are skipped; only the rest are parsed as EntityFileId.
            if (file.Id?.ToStringUtf8().ToCharArray().Where(c => !char.IsDigit(c) && !char.IsLetter(c) && !char.IsPunctuation(c)).Any() != true)
            {
              continue;
            }

            var entityFileId = new EntityFileId();
            using (var codedStream = new CodedInputStream(file.Id.ToByteArray()))
            {
              entityFileId.MergeFrom(codedStream);
            }
            // Sn 0 marks the order entry; its hex ids, such as "A,FF" giving 10 and 255, start the
            // ordering list, and unparsable items are dropped.
            if (entityFileId.Sn == 0)
            {
              var yuanShuJu = new EntityFileValue_YuanShuJu();
              using (var codedStream = new CodedInputStream(file.Value.ToByteArray()))
              {
                yuanShuJu.MergeFrom(codedStream); 
              }
              SortStr = yuanShuJu.Sortstr;
              foreach (var item in yuanShuJu.Sortstr.Split(','))
              {
                if (int.TryParse(item, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var sn))
                {
                  ids.Add(sn);
                }
              }
              bOrder = true;
              continue;
            }
            var entityFileValue = new EntityFileValue();
            using (var codedStream = new CodedInputStream(file.Value.ToByteArray()))
            {
              entityFileValue.MergeFrom(codedStream); 
            }
            string name = entityFileValue.Ln.FromGarvitiaBase64Code();
            // An empty decoded name removes the local block with that Sn instead of updating it.
            if (name.Length <= 0)
            {
              _blockManager.RemoveBlock(entityFileId.Sn);
              continue;
            }
            // If no order entry has been read yet, the ordering list is seeded with the current
            // local ids; each downloaded Sn is then appended if it is absent.
            if (ids.Count == 0)
            {
              ids = _blockManager.AllBlocks()?.Select(t => t.Id).ToList();
            }
            if (!ids.Contains(entityFileId.Sn))
            {
              ids.Add(entityFileId.Sn);
            }

            var block = new BlockStockItem(name, entityFileId.Sn)
            {
              XN = entityFileValue.Xn.FromGarvitiaBase64Code(),
            };
            // An existing block with the same Block is unregistered and emptied, takes the new
            // name and XN only if its name differs, and is reused so that the downloaded
            // securities replace its old ones.
            var item2 = _blockManager.SelectBlock(block.Block);
            if (item2 != null)
            {
              _blockManager.RemoveBlock(item2.Block, false);
              item2.RemoveAllSecurity();
              if (!item2.Name.Equals(block.Name))
              {
                item2.Name = block.Name;
                item2.XN = block.XN;
              }
              item2.ResetChangeMark();
              block = item2;
            }

            _blockManager.AddBlockStockItem(block, false);
            string[] strArray = entityFileValue.Context.Split(',');
            if (strArray.Length == 0)
            {
              continue;
            }
            var security = new List<Core.Security>();
            var sArray = strArray[0].Split('|');
            var markets = new List<Core.Market>();
            if (strArray.Length > 1)
            {
              markets = strArray[1].Split('|').Select(t => Core.Market.ParseFromOldID(t)).ToList();
              // When the counts differ and the market text ends in '|', a BadMarket is appended.
              if (sArray.Length != markets.Count && strArray[1].IndexOf("|") == strArray[1].Length - 1)
              {
                markets.Add(Core.Market.BadMarket);
              }
            }
            // With fewer markets than codes no securities are added, so the block is left empty;
            // empty codes are skipped.
            if (sArray.Length <= markets.Count)
            {
              for (int index = 0; index < sArray.Length; index++)
              {
                if (!string.IsNullOrEmpty(sArray[index]))
                  security.Add(new Core.Security(markets[index].ToString(), sArray[index]));
              }
            }
            block.Version = file.Version;
            block.AddSecurityRange(security, false);
          }

          // For local blocks missing from the list: with an order entry, changed ones are appended
          // and unchanged ones removed; without one, all are appended.
          var listOther = _blockManager.AllBlocks().Where(t => !ids.Contains(t.Id)).ToList();
          if (listOther != null && listOther.Count > 0)
          {
            if (bOrder)
            {
              listOther.ForEach(t =>
              {
                if (t.IsChanged)
                {
                  ids.Add(t.Id);
                }
                else
                {
                  _blockManager.RemoveBlock(t.Id);
                }
              });
            }
            else
            {
              listOther.ForEach(t => ids.Add(t.Id));
            }
          }
          else
          {
            // When every local block is already listed, all change marks are cleared.
            _blockManager.ResetChangeMark();
          }

          _blockManager.SortItems(ids);
        }
        catch (Exception e)
        {
          // Entries applied before a failure stay applied, and Version has already been advanced.
          Logger.Warning(e.Message + e.StackTrace);
        }
      }
    }
  }
}
