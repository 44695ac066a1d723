/// <summary>
/// FendelorPicker: the client side of FendelorPickerView, started on the picker's tree.
/// Select mode lists the allowed items of a clicked folder, and a click on an item picks it;
/// create mode picks the clicked node and shows whether the chosen media type may be created there.
/// </summary>
(function ($) {
    // FendelorConstants.IMAGETYPES
    var imageTypes = ',jpeg,jpg,gif,bmp,png,tiff,tif,';

    $.fn.FendelorPicker = function (pickerId, umbracoPath, app, isCreateTree, selectStartNode, selectMultipleNodes, allowedExtensions, allowedMediaTypes, ddlMediaTypeClientID) {
        var tree = this;
        var picker = $('#' + pickerId);
        var pickedValue = picker.find("input[id$='PickedValue']");
        var column = function (name) { return picker.find("div[id$='" + name + "']"); };

        var callService = function (method, data, done) {
            $.ajax({
                type: 'POST',
                url: umbracoPath + '/plugins/FendelorAdvancedMediaPicker/FendelorService.asmx/' + method,
                contentType: 'application/json; charset=utf-8',
                dataType: 'json',
                data: JSON.stringify(data),
                success: function (result) { done(result.d); }
            });
        };

        tree.bind('nodeClicked', function (e, node) {
            if (!selectStartNode && node.id == tree.find('li:first').attr('nodeId')) {
                return;
            }
            if (isCreateTree) {
                pickedValue.val(node.id);
                callService('CheckCreateData', { nodeId: node.id, mediaTypeId: $('#' + ddlMediaTypeClientID).val() }, function (data) {
                    column('CreateColumn').text(data.message);
                });
                return;
            }
            callService('GetPickerData', { nodeId: node.id, allowedExtensions: allowedExtensions, allowedMediaTypes: allowedMediaTypes }, function (data) {
                var center = column('CenterColumn').empty();
                var right = column('RightColumn').empty();
                $.each(data.mediaItems || [], function (i, item) {
                    var extension = item.mediaLink.substring(item.mediaLink.lastIndexOf('.') + 1).toLowerCase();
                    var target = imageTypes.indexOf(',' + extension + ',') >= 0 ? center : right;
                    $('<div class="item"/>').append(item.mediaImageTag).append($('<span/>').text(item.mediaName)).appendTo(target);
                });
            });
        });

        picker.delegate('img.mediaItem', 'click', function () {
            var nodeId = $(this).attr('nodeId');
            if (selectMultipleNodes == 'true') {
                var ids = $.grep(pickedValue.val().split(','), function (id) { return id != '' && id != nodeId; });
                if (!$(this).hasClass('picked')) {
                    ids.push(nodeId);
                }
                pickedValue.val(ids.join(','));
                $(this).toggleClass('picked');
            } else {
                pickedValue.val(nodeId);
                picker.find('img.picked').removeClass('picked');
                $(this).addClass('picked');
            }
        });
        return this;
    };
})(jQuery);
