<?xml version="1.0" encoding="utf-8"?>
<!-- Company card: the CompanyInfo document CompanyInfoGadget builds, as HTML; links are sage:Command/Caption. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/CompanyInfo">
    <html>
      <head>
        <style>body { font-family: Arial; font-size: 9pt; color: #675C53; } a { color: #2E6E9E; }</style>
      </head>
      <body>
        <xsl:if test="Logo/@Location != ''">
          <img src="{Logo/@Location}" alt="{Logo/@Title}" />
        </xsl:if>
        <xsl:for-each select="Name">
          <p><b><xsl:call-template name="item" /></b></p>
        </xsl:for-each>
        <xsl:for-each select="Address | FiscalNumber | FiscalId">
          <p><xsl:call-template name="item" /></p>
        </xsl:for-each>
        <xsl:for-each select="MenuLinks/MenuLink">
          <p><a id="{@Id}" href="sage:{@Command}/{@Title}"><xsl:value-of select="@Title" /></a></p>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
  <xsl:template name="item">
    <xsl:choose>
      <xsl:when test="@Command != ''">
        <a href="sage:{@Command}/{@Value}"><xsl:call-template name="lines" /></a>
      </xsl:when>
      <xsl:otherwise>
        <xsl:call-template name="lines" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
  <!-- The gadget writes each line break of the address as the two characters \n. -->
  <xsl:template name="lines">
    <xsl:param name="text" select="@Value" />
    <xsl:choose>
      <xsl:when test="contains($text, '\n')">
        <xsl:value-of select="substring-before($text, '\n')" /><br />
        <xsl:call-template name="lines">
          <xsl:with-param name="text" select="substring-after($text, '\n')" />
        </xsl:call-template>
      </xsl:when>
      <xsl:otherwise>
        <xsl:value-of select="$text" />
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
